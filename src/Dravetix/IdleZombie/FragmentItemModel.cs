/*
 * Presents one inventory fragment to the UI, combining static FragmentItemData looked up by the
 * record's ItemID with the live FragmentItem count. Name is localized on each read, and the
 * constructor subscribes to the record so that changes to its count are forwarded.
 */
using Dravetix.DataBinding;
using Dravetix.Data;
using Dravetix.LocalServer;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class FragmentItemModel : BindableObject
    {
        Dravetix.Data.FragmentItemData nestData;

        Dravetix.LocalServer.FragmentItem fragmentItem;

        public string ItemID
        {
            get { return nestData.ItemID; }
        }

        public string Name
        {
            get { return Localization.Instance.Get(nestData.Name); }
        }

        public string IconName { get { return nestData.IconName; } }

        public long Count
        {
            get { return fragmentItem.Count; }
        }        

        public Dravetix.Data.FragmentCatgory FragmentCatgory { get { return nestData.Catgory; } }

        public FragmentItemModel(FragmentItem fragmentItem)
        {
            this.nestData = GameDataSet.Instance.GetFragmentItemData(fragmentItem.ItemID);
            this.fragmentItem = fragmentItem;
            fragmentItem.PropertyChanged += FragmentItem_PropertyChanged;
        }

        /// <summary>
        /// Only Count is re-raised, since every other property comes from static data.
        /// </summary>
        void FragmentItem_PropertyChanged(object arg1, string arg2)
        {
            if (arg2 == "Count")
            {
                NotifyPropertyChanged("Count");
            }
        }                
    }
}
