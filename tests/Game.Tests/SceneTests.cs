/*
 * Checks Loader.Load: the first frame shows LoadingScreen without calling the delegate, and five
 * frames later GameScene is active and the delegate has run exactly once, inside that scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneTests {

    [Fact]
    public void LoadGoesThroughTheLoadingScreenThenRunsTheDelegateOnce() {
        TestGame.Boot();
        List<string> loaded = new List<string>();
        Loader.Load("GameScene", level => loaded.Add(level + " in " + SceneManager.GetActiveScene().name));

        EngineLoop.RunFrame();
        Assert.Equal("LoadingScreen", SceneManager.GetActiveScene().name);
        Assert.Empty(loaded);

        for (int i = 0; i < 5; i++) EngineLoop.RunFrame();
        Assert.Equal("GameScene", SceneManager.GetActiveScene().name);
        Assert.Equal(new[] { "GameScene in GameScene" }, loaded);
    }
}
