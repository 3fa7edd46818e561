/*
 * Keeps a single shared inventory and mirrors it into lookup tables of item models. CreateInstance
 * builds a fresh InventoryMessage, subscribes to change events on its fragment, floor and
 * character collections, and hooks the client's inventory push. Each pushed NetBuffer is
 * deserialized into that message, and the collection handlers add or drop models to match. Floor
 * models are keyed by grid position, character and fragment models by the collection key, and
 * raw-material fragments are also listed in RawMaterials. ClearInstance empties the tables and
 * removes every subscription, so it needs CreateInstance to have run first.
 */
using System.Collections.Generic;
using Lidgren.Network;
using Dravetix.DataBinding;
using Dravetix.Data;
using Dravetix.LocalServer;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class BagManager
    {
        private BagManager(){}
        /// <summary>
        /// The only instance lives in the nested class, and the private constructor keeps any other
        /// from being made.
        /// </summary>
        public static BagManager Instance { get { return Nested.instance; } }
        //背包数据
        private InventoryMessage inventoryMsg;
        public InventoryMessage InventoryMsg { get { return inventoryMsg; } }

        //地砖装饰等物品信息
        private Dictionary<Vec3PosInt, FloorItemModel> floorItemModels = new Dictionary<Vec3PosInt, FloorItemModel>();
        public Dictionary<Vec3PosInt, FloorItemModel> FloorItemModels { get { return floorItemModels; } }
        //角色信息
        private Dictionary<string, CharacterItemModel> characterItemModels = new Dictionary<string, CharacterItemModel>();
        public Dictionary<string, CharacterItemModel> CharacterItemModels { get { return characterItemModels; } }
        //地图碎片信息
        private Dictionary<string, FragmentItemModel> fragmentItemModels = new Dictionary<string, FragmentItemModel>();
        /// <summary>
        /// Holds only fragments whose category is RawMaterials, in the order they were added.
        /// </summary>
        public ObservableList<FragmentItemModel> RawMaterials { get; private set; } = new ObservableList<FragmentItemModel>();

        /// <summary>
        /// Handlers are attached to the collections of the new message before the network push is
        /// hooked, so data deserialized from the first push already reaches them.
        /// </summary>
        public void CreateInstance()
        {
            inventoryMsg = new InventoryMessage();
            inventoryMsg.FragmentItems.CollectionChanged += FragmentItems_CollectionChanged;
            inventoryMsg.FloorItems.CollectionChanged += FloorItems_CollectionChanged;
            inventoryMsg.CharacterItems.CollectionChanged += CharacterItems_CollectionChanged;
        
            if (ClientService.Instance!= null)
            {
                ClientService.Instance.PushInventoryDataEvent += clientService_PushInventoryInfoEvent;
            }
        }

        /// <summary>
        /// inventoryMsg is dereferenced here, so CreateInstance must have been called first. The
        /// message itself is kept; only the derived tables and the handlers are dropped.
        /// </summary>
        public void ClearInstance()
        {
            fragmentItemModels.Clear();
            RawMaterials.Clear();
            floorItemModels.Clear();
            characterItemModels.Clear();
            inventoryMsg.FragmentItems.CollectionChanged -= FragmentItems_CollectionChanged;
            inventoryMsg.FloorItems.CollectionChanged -= FloorItems_CollectionChanged;
            inventoryMsg.CharacterItems.CollectionChanged -= CharacterItems_CollectionChanged;

            if (ClientService.Instance != null)
            {
                ClientService.Instance.PushInventoryDataEvent -= clientService_PushInventoryInfoEvent;
            }

        }

        /// <summary>
        /// Sums the levels of all placed floor items and skips levels of zero or below. For
        /// example, levels 2, 0 and 3 give 5.
        /// </summary>
        public int GetBuildingCount()
        {
            int buildTotal = 0;
            foreach (var floor in floorItemModels)
            {
                if (floor.Value.Level>0)
                {
                    buildTotal += floor.Value.Level;
                }
            }
            return buildTotal;
        }

         #region Event

         readonly static ILogger logger = new UnityLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Only Add and Remove actions are handled; any other action leaves the tables unchanged.
        /// Dictionary.Add throws if a key is already present.
        /// </summary>
        private void FragmentItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Add)
            {
                FragmentItemModel model = null;
                foreach (KeyValuePair<string, FragmentItem> item in args.NewItems)
                {
                    model = new FragmentItemModel(item.Value);
                    fragmentItemModels.Add(item.Key,model);
                    if (model.FragmentCatgory == Dravetix.Data.FragmentCatgory.RawMaterials)
                    {
                        RawMaterials.Add(model);
                    }
                }
            }
            else if (args.Action == NotifyCollectionChangedAction.Remove)
            {
                FragmentItemModel model;
                foreach (KeyValuePair<string, FragmentItem> item in args.OldItems)
                {
                    if (fragmentItemModels.TryGetValue(item.Key, out model))
                    {
                        fragmentItemModels.Remove(item.Key);
                        // Removal from RawMaterials is attempted for every fragment, whatever its
                        // category.
                        RawMaterials.Remove(model);
                    }
                }
            }
        }

        /// <summary>
        /// Floor items are re-keyed by their Pos rather than the collection's long key, so an item
        /// that arrives at an occupied position replaces the model already there.
        /// </summary>
        private void FloorItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Add)
            {
                FloorItemModel model = null;
                foreach (KeyValuePair<long, FloorItem> item in args.NewItems)
                {
                    var floorData = GameDataSet.Instance.GetFloorData(item.Value.ItemID);
                    // A missing config entry is only logged, and the model is still built with the
                    // lookup's result.
                    if (floorData == null)
                    {
                        logger.Error($"Not Found Floor ItemID : {item.Value.ItemID} !");
                    }
                    
                    model =new FloorItemModel(floorData, item.Value);
                    if (floorItemModels.ContainsKey(item.Value.Pos))
                    {
                        floorItemModels[item.Value.Pos] = model;
                    }
                    else
                    {
                        floorItemModels.Add(item.Value.Pos, model);
                    }
                }
            }
            else if (args.Action == NotifyCollectionChangedAction.Remove)
            {
                FloorItemModel model;
                foreach (KeyValuePair<long, FloorItem> item in args.OldItems)
                {
                    if (floorItemModels.TryGetValue(item.Value.Pos, out model))
                    {
                        // The model is released before it leaves the table, so nothing is left
                        // holding it.
                        model.Release();
                        floorItemModels.Remove(item.Value.Pos);
                    }
                }
            }
        }

        private void CharacterItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Add)
            {
                CharacterItemModel model = null;
                foreach (KeyValuePair<string, CharacterItem> item in args.NewItems)
                {
                    // Keyed by the collection's string key; a repeated key makes Dictionary.Add
                    // throw.
                    model = new CharacterItemModel(GameDataSet.Instance.GetCharacterData(item.Value.ItemID), item.Value);
                    characterItemModels.Add(item.Key, model);
                }
            }
            else if (args.Action == NotifyCollectionChangedAction.Remove)
            {
                CharacterItemModel model;
                foreach (KeyValuePair<string, CharacterItem> item in args.OldItems)
                {
                    if (characterItemModels.TryGetValue(item.Key, out model))
                    {
                        model.Release();
                        characterItemModels.Remove(item.Key);
                    }
                }
            }
        }

        // 服务器数据响应
        private void clientService_PushInventoryInfoEvent(NetBuffer buffer)
        {
            // Whatever this changes in the three subscribed collections reaches the handlers above
            // through their CollectionChanged events.
            inventoryMsg.Deserialize(buffer);
        }

        /// <summary>
        /// Converts the Unity grid position to the table's key type and returns null when nothing
        /// is placed there.
        /// </summary>
        public FloorItemModel GetFloorEntity(Vector3Int posInt)
        {
            FloorItemModel floorItem;
            if(floorItemModels.TryGetValue((Vec3PosInt)posInt, out floorItem))
            {
                return floorItem;
            }
            return null;
        }
        #endregion

        class Nested
        {
            internal static readonly BagManager instance = new BagManager();
        }
  }

}
