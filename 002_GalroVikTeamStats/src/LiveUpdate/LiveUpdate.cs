/*
 * Defines the live update event kinds and two callback signatures: one passes such an event to
 * subscribers, the other a text log message.
 */
namespace GalroVik.TeamStats.LiveUpdate
{
    public enum LiveUpdateEvent
    {
        NoConnection,
        ConnectionOk,
        CheckForNewLeaguesFinished,
        LeagueDownloaded,
        LeagueNotFound,
        Finished
    };

    public delegate void LiveUpdateEventHandler(object sender, LiveUpdateEvent liveUpdateEvent);
    public delegate void LogEventHandler(object sender, string message);
}
