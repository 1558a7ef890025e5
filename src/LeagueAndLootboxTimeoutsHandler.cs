/*
 * Counts down the time left in the current league once a second and writes it into a text field as
 * hours, minutes and seconds. SetSpanToLeagueEnd supplies the span and starts the repeating tick.
 * On the tick that reaches zero, the backend singleton is asked to reload the league highscores.
 */
using System;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeagueAndLootboxTimeoutsHandler : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI leagueEndsIn;

    private TimeSpan spanToLeagueEnd;
    private TimeSpan spanToNextLootboxOpen;

    private StringBuilder strBuilder;

    private void Awake()
    {
        strBuilder = new StringBuilder();
    }

    public void SetSpanToLeagueEnd(TimeSpan ts)
    {
        spanToLeagueEnd = ts;
        // Assigning a new span cancels any pending Invoke calls on this component and restarts
        // the countdown, one second a call.
        CancelInvoke();
        InvokeRepeating("DecreseTimers", 0f, 1f);
    }

    private void DecreseTimers()
    {
        // Ticks only while time remains. After zero the repeating call keeps firing but does
        // nothing, so the reload below runs once per span.
        if (spanToLeagueEnd.TotalSeconds > 0.0)
        {
            strBuilder.Length = 0;
            strBuilder.Capacity = 0;
            // Example: 3725 seconds becomes 3724, shown as "1H 2M 4S". Hours are truncated from
            // TotalHours, so a span over a day shows as, say, "25H".
            spanToLeagueEnd = spanToLeagueEnd.Add(new TimeSpan(0, 0, -1));
            if (spanToLeagueEnd.TotalHours >= 1.0)
            {
                strBuilder.Append((int)spanToLeagueEnd.TotalHours + "H ");
            }
            // Zero minutes are skipped, so 1 hour and 5 seconds shows as "1H 5S".
            if (spanToLeagueEnd.Minutes > 0)
            {
                strBuilder.Append(spanToLeagueEnd.Minutes + "M ");
            }
            strBuilder.Append(spanToLeagueEnd.Seconds + "S");
            leagueEndsIn.text = strBuilder.ToString();
            if (spanToLeagueEnd.TotalSeconds <= 0.0)
            {
                int prevLeague = 1;
                if (SecPlayerPrefs.SecurePlayerPrefs.HasKey("current_avatar_lvl"))
                {
                    prevLeague = SecPlayerPrefs.SecurePlayerPrefs.GetInt("current_avatar_lvl");
                }
                BackendCommunicationHandler.instance.LoadLeagueHighscores();
            }
        }
    }
}
