using System;
using Lidgren.Network;

namespace Dravetix.LocalServer
{
    /// <summary>
    /// The player: currencies, hearts, the level being played and the double-income buff.
    /// </summary>
    public class PlayerMessage : NetMessage
    {
        private string userID;
        private string username;
        private string userIcon;
        private long gold;
        private long diamond;
        private DateTime doubleIncomeDate;

        public string UserID { get => userID; set => SetProperty(ref userID, value); }
        public string Username { get => username; set => SetProperty(ref username, value); }
        public string UserIcon { get => userIcon; set => SetProperty(ref userIcon, value); }
        public long Gold { get => gold; set => SetProperty(ref gold, value); }
        public long Diamond { get => diamond; set => SetProperty(ref diamond, value); }

        /// <summary>
        /// Income is doubled until this time.
        /// </summary>
        public DateTime DoubleIncomeDate { get => doubleIncomeDate; set => SetProperty(ref doubleIncomeDate, value); }

        public HeartMessage HeartState { get; } = new HeartMessage();
        public PaymentMessage PaymentState { get; } = new PaymentMessage();
        public LevelMessage LevelState { get; } = new LevelMessage();

        public override void Serialize(NetBuffer buffer)
        {
            buffer.Write(userID);
            buffer.Write(username);
            buffer.Write(userIcon);
            buffer.Write(gold);
            buffer.Write(diamond);
            NetMessageUtility.WriteDateTime(buffer, doubleIncomeDate);
            HeartState.Serialize(buffer);
            PaymentState.Serialize(buffer);
            LevelState.Serialize(buffer);
        }

        public override void Deserialize(NetBuffer buffer)
        {
            UserID = buffer.ReadString();
            Username = buffer.ReadString();
            UserIcon = buffer.ReadString();
            Gold = buffer.ReadInt64();
            Diamond = buffer.ReadInt64();
            DoubleIncomeDate = NetMessageUtility.ReadDateTime(buffer);
            HeartState.Deserialize(buffer);
            PaymentState.Deserialize(buffer);
            LevelState.Deserialize(buffer);
        }
    }

    public class HeartMessage : NetMessage
    {
        private int amount;
        private int capacity;

        public int Amount { get => amount; set => SetProperty(ref amount, value); }
        public int Capacity { get => capacity; set => SetProperty(ref capacity, value); }

        public override void Serialize(NetBuffer buffer)
        {
            buffer.Write(capacity);
            buffer.Write(amount);
        }

        public override void Deserialize(NetBuffer buffer)
        {
            Capacity = buffer.ReadInt32();
            Amount = buffer.ReadInt32();
        }
    }

    /// <summary>
    /// The player's purchases. The local game sells nothing, so it carries no values yet.
    /// </summary>
    public class PaymentMessage : NetMessage
    {
        public override void Serialize(NetBuffer buffer)
        {
        }

        public override void Deserialize(NetBuffer buffer)
        {
        }
    }

    /// <summary>
    /// The level being played: its scene, how complete its building is and how many floors are
    /// built.
    /// </summary>
    public class LevelMessage : NetMessage
    {
        private int level;
        private int round;
        private string sceneName;
        private float completion;
        private float totalCompletion;
        private int floorCount;

        public int Level { get => level; set => SetProperty(ref level, value); }
        public int Round { get => round; set => SetProperty(ref round, value); }
        public string SceneName { get => sceneName; set => SetProperty(ref sceneName, value); }
        public float Completion { get => completion; set => SetProperty(ref completion, value); }

        /// <summary>
        /// The completion that ends the level.
        /// </summary>
        public float TotalCompletion { get => totalCompletion; set => SetProperty(ref totalCompletion, value); }

        /// <summary>
        /// Floors built (level 0 or more).
        /// </summary>
        public int FloorCount { get => floorCount; set => SetProperty(ref floorCount, value); }

        public override void Serialize(NetBuffer buffer)
        {
            buffer.Write(level);
            buffer.Write(round);
            buffer.Write(sceneName);
            buffer.Write(totalCompletion);
            buffer.Write(completion);
            buffer.Write(floorCount);
        }

        /// <summary>
        /// The total is read before the completion, so a listener comparing the two never sees a
        /// new completion against the old total.
        /// </summary>
        public override void Deserialize(NetBuffer buffer)
        {
            Level = buffer.ReadInt32();
            Round = buffer.ReadInt32();
            SceneName = buffer.ReadString();
            TotalCompletion = buffer.ReadSingle();
            Completion = buffer.ReadSingle();
            FloorCount = buffer.ReadInt32();
        }
    }
}
