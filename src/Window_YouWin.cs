/*
 * Shows the end screen when Show is called: it activates, centres and raises the window, writes
 * the scenario name, day count and average reputation, and for three scenario names uploads both
 * numbers to their Steam leaderboards. Awake stores the single instance, wires Continue to hide
 * the screen and Main Menu to load that scene, then starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// End screen, shown once the last objective is complete. The three ranked scenarios send their
/// days and average reputation to their leaderboards.
/// </summary>
public class Window_YouWin : MonoBehaviour {

    /// <summary>
    /// Set in Awake, which Show needs to have run first.
    /// </summary>
    private static Window_YouWin instance;

    private void Awake() {
        instance = this;
        transform.Find("ContinueBtn").GetComponent<Button_UI>().ClickFunc = () => {
            gameObject.SetActive(false);
        };
        transform.Find("MainMenuBtn").GetComponent<Button_UI>().ClickFunc = () => {
            Loader.Load("MainMenu");
        };
        gameObject.SetActive(false);
    }

    public static void Show() {
        instance.Show_Instance();
    }
    private void Show_Instance() {
        gameObject.SetActive(true);
        UICanvas.Center(transform);
        Window_Handler.SendToTop(transform);

        // Read once, so the text and the uploads carry the same values.
        int days = Clock.date;
        int reputation = GameStats.GetAverageReputation();
        transform.Find("Title").GetComponent<Text>().text = Scenario.GetNameString() + " complete!";
        transform.Find("DaysText").GetComponent<Text>().text = "Days: " + days;
        transform.Find("ReputationText").GetComponent<Text>().text = "Average Reputation: " + reputation;

        // Any other scenario name uploads nothing.
        switch (Scenario.name) {
            case "dJeweler":
                Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.JewelerDays, days);
                Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.JewelerReputation, reputation);
                break;
            case "dBestEmployer":
                Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.BestEmployerDays, days);
                Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.BestEmployerReputation, reputation);
                break;
            case "dRobotSupplier":
                Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.RobotSupplierDays, days);
                Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.RobotSupplierReputation, reputation);
                break;
        }
    }
}
