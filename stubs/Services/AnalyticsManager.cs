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
}
