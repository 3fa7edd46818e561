using System.Collections.Generic;

namespace Dravetix.Data
{
    public enum DialogueType
    {
        LeftOnly,
        RightOnly,
        Both,
    }

    /// <summary>
    /// A dialogue: its parts, in order.
    /// </summary>
    public class DialogueData
    {
        public string ID { get; set; }
        public List<string> DialoguePartIDs { get; set; } = new List<string>();
    }

    /// <summary>
    /// One line of a dialogue. A zero Duation waits for the player.
    /// </summary>
    public class DialoguePartData
    {
        public string ID { get; set; }
        public string Content { get; set; }
        public DialogueType Type { get; set; }
        public float Duation { get; set; }
        public string LeftID { get; set; }
        public string RightID { get; set; }
    }

    public class SpeakerData
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string IconName { get; set; }
    }
}
