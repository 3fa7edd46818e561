// Stand-in for the analytics service: each event is written to the log, nothing is sent.
using System.Text.Json;
using UnityEngine;

namespace Dravetix.Service
{
    public class AnalyticsManager
    {
        private static AnalyticsManager instance;
        public static AnalyticsManager Instance => instance ?? (instance = new AnalyticsManager());

        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public void SendEvent(object analyticsEvent)
        {
            Debug.LogFormat("Analytics {0} {1}", analyticsEvent.GetType().Name, JsonSerializer.Serialize(analyticsEvent, analyticsEvent.GetType(), options));
        }

        /// <summary>
        /// A tutorial step the player has passed, sent as a newbie_guide event.
        /// </summary>
        public void SendGuide(string stepid)
        {
            SendEvent(new newbie_guide { stepid = stepid });
        }
    }

    public class melravan_game_init
    {
        public int initid;
        public string initname;
        public int initresult;
        public string initerror;
    }

    public class newbie_guide
    {
        public string stepid;
    }

    public class melravan_game_play
    {
        public string name;
        public string charactername;
    }

    public class melravan_game_Complete
    {
        public string name;
    }
}
