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

    [Fact]
    public void TimerFiresOnceAfterItsTimeAndPeriodicUntilItsDestroyFunc() {
        TestGame.Boot();
        int timerCalls = 0, periodicCalls = 0;
        FunctionTimer.NewTimer(() => timerCalls++, 0.5f);
        FunctionPeriodic.NewFunc(() => periodicCalls++, () => periodicCalls >= 3, 0.2f);

        for (int i = 0; i < 10; i++) EngineLoop.RunFrame();
        Assert.Equal(0, timerCalls);
        Assert.Equal(1, periodicCalls);

        for (int i = 0; i < 60; i++) EngineLoop.RunFrame();
        Assert.Equal(1, timerCalls);
        Assert.Equal(3, periodicCalls);
        Assert.Empty(FunctionTimer.TimerList);
        Assert.Empty(FunctionPeriodic.TimerList);
    }
}
