using System;
using Dravetix.Data;
using Dravetix.DataBinding;
using Lidgren.Network;

namespace Dravetix.LocalServer
{
    /// <summary>
    /// What the player owns: the floors of the level, the survivors, the fragments, and a count of
    /// the built floors of each stage.
    /// </summary>
    public class InventoryMessage : NetMessage
    {
        /// <summary>
        /// Floors by instance ID.
        /// </summary>
        public ObservableDictionary<long, FloorItem> FloorItems { get; } = new ObservableDictionary<long, FloorItem>();

        /// <summary>
        /// Survivors by item ID.
        /// </summary>
        public ObservableDictionary<string, CharacterItem> CharacterItems { get; } = new ObservableDictionary<string, CharacterItem>();

        /// <summary>
        /// Fragments by item ID.
        /// </summary>
        public ObservableDictionary<string, FragmentItem> FragmentItems { get; } = new ObservableDictionary<string, FragmentItem>();

        /// <summary>
        /// Stages by stage number (the y of the floors' positions).
        /// </summary>
        public ObservableDictionary<int, StageItem> StageItems { get; } = new ObservableDictionary<int, StageItem>();

        public override void Serialize(NetBuffer buffer)
        {
            NetMessageUtility.WriteDictionary(buffer, StageItems, NetMessageUtility.WriteKey);
            NetMessageUtility.WriteDictionary(buffer, FragmentItems, NetMessageUtility.WriteKey);
            NetMessageUtility.WriteDictionary(buffer, CharacterItems, NetMessageUtility.WriteKey);
            NetMessageUtility.WriteDictionary(buffer, FloorItems, NetMessageUtility.WriteKey);
        }

        /// <summary>
        /// Stages come before floors, so a floor model created on its Add finds its stage.
        /// </summary>
        public override void Deserialize(NetBuffer buffer)
        {
            NetMessageUtility.ReadDictionary(buffer, StageItems, b => b.ReadInt32());
            NetMessageUtility.ReadDictionary(buffer, FragmentItems, b => b.ReadString());
            NetMessageUtility.ReadDictionary(buffer, CharacterItems, b => b.ReadString());
            NetMessageUtility.ReadDictionary(buffer, FloorItems, b => b.ReadInt64());
        }
    }

    /// <summary>
    /// One floor of the building. Level is the level in use; RealLevel runs one ahead while a
    /// finished upgrade waits to be collected; -1 is unbuilt.
    /// </summary>
    public class FloorItem : NetMessage
    {
        private long instanceID;
        private string itemID;
        private Vec3PosInt pos;
        private int targetLevel;
        private bool isStairUp;
        private DateTime lastCollectTime;
        private int level;
        private int realLevel;
        private bool canCollect;

        public long InstanceID { get => instanceID; set => SetProperty(ref instanceID, value); }
        public string ItemID { get => itemID; set => SetProperty(ref itemID, value); }
        public Vec3PosInt Pos { get => pos; set => SetProperty(ref pos, value); }

        /// <summary>
        /// The highest level the floor reaches in this level of the game.
        /// </summary>
        public int TargetLevel { get => targetLevel; set => SetProperty(ref targetLevel, value); }
        public bool IsStairUp { get => isStairUp; set => SetProperty(ref isStairUp, value); }
        public DateTime LastCollectTime { get => lastCollectTime; set => SetProperty(ref lastCollectTime, value); }
        public int Level { get => level; set => SetProperty(ref level, value); }
        public int RealLevel { get => realLevel; set => SetProperty(ref realLevel, value); }

        /// <summary>
        /// Whether the income waits to be collected.
        /// </summary>
        public bool CanCollect { get => canCollect; set => SetProperty(ref canCollect, value); }

        public override void Serialize(NetBuffer buffer)
        {
            buffer.Write(instanceID);
            buffer.Write(itemID);
            buffer.Write(pos.x);
            buffer.Write(pos.y);
            buffer.Write(pos.z);
            buffer.Write(targetLevel);
            buffer.Write(isStairUp);
            NetMessageUtility.WriteDateTime(buffer, lastCollectTime);
            buffer.Write(level);
            buffer.Write(realLevel);
            buffer.Write(canCollect);
        }

        /// <summary>
        /// Level is read before RealLevel: a first build raises both together, and a listener must
        /// not see RealLevel ahead of the old Level then.
        /// </summary>
        public override void Deserialize(NetBuffer buffer)
        {
            InstanceID = buffer.ReadInt64();
            ItemID = buffer.ReadString();
            Pos = new Vec3PosInt(buffer.ReadInt32(), buffer.ReadInt32(), buffer.ReadInt32());
            TargetLevel = buffer.ReadInt32();
            IsStairUp = buffer.ReadBoolean();
            LastCollectTime = NetMessageUtility.ReadDateTime(buffer);
            Level = buffer.ReadInt32();
            RealLevel = buffer.ReadInt32();
            CanCollect = buffer.ReadBoolean();
        }
    }

    /// <summary>
    /// A survivor; NewFlag marks one rescued but not yet looked at.
    /// </summary>
    public class CharacterItem : NetMessage
    {
        private string itemID;
        private CharacterState state;
        private bool newFlag;

        public string ItemID { get => itemID; set => SetProperty(ref itemID, value); }
        public CharacterState State { get => state; set => SetProperty(ref state, value); }
        public bool NewFlag { get => newFlag; set => SetProperty(ref newFlag, value); }

        public override void Serialize(NetBuffer buffer)
        {
            buffer.Write(itemID);
            buffer.Write((int)state);
            buffer.Write(newFlag);
        }

        public override void Deserialize(NetBuffer buffer)
        {
            ItemID = buffer.ReadString();
            State = (CharacterState)buffer.ReadInt32();
            NewFlag = buffer.ReadBoolean();
        }
    }

    public class FragmentItem : NetMessage
    {
        private string itemID;
        private long count;

        public string ItemID { get => itemID; set => SetProperty(ref itemID, value); }
        public long Count { get => count; set => SetProperty(ref count, value); }

        public override void Serialize(NetBuffer buffer)
        {
            buffer.Write(itemID);
            buffer.Write(count);
        }

        public override void Deserialize(NetBuffer buffer)
        {
            ItemID = buffer.ReadString();
            Count = buffer.ReadInt64();
        }
    }

    /// <summary>
    /// One stage (storey) of the building: how many of its floors are built.
    /// </summary>
    public class StageItem : NetMessage
    {
        private int stage;
        private int baseFloorCount;
        private int totalBaseFloorCount;

        public int Stage { get => stage; set => SetProperty(ref stage, value); }
        public int BaseFloorCount { get => baseFloorCount; set => SetProperty(ref baseFloorCount, value); }
        public int TotalBaseFloorCount { get => totalBaseFloorCount; set => SetProperty(ref totalBaseFloorCount, value); }

        public override void Serialize(NetBuffer buffer)
        {
            buffer.Write(stage);
            buffer.Write(totalBaseFloorCount);
            buffer.Write(baseFloorCount);
        }

        public override void Deserialize(NetBuffer buffer)
        {
            Stage = buffer.ReadInt32();
            TotalBaseFloorCount = buffer.ReadInt32();
            BaseFloorCount = buffer.ReadInt32();
        }
    }
}
