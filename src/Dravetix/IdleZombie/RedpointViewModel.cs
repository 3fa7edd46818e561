/*
 * Tracks which red-point markers are active. A dictionary maps each RedPointType to the entries
 * registered for it, and PointValue holds the union of those types as flags. Registering adds an
 * entry unless one with the same type and ID exists, ORs the type in and calls the tutorial
 * manager's callback; unregistering removes the entry and clears the type's bit only when its list
 * empties. Counts sum the entries' Value fields, while lookups match by type and ID alone.
 * Initialize must run before any other call, since it creates the dictionary.
 */
using Dravetix.DataBinding;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class RedPointViewModel : BindableObject, IViewModel
    {
        #region IViewModel
        public string ViewModel => "RedPointViewModel";

        /// <summary>
        /// Bit set of the types with registered entries; registration writes the field and then
        /// notifies by name.
        /// </summary>
        private RedPointType pointValue;
        public RedPointType PointValue
        {
            get => pointValue;
            set => SetProperty(ref pointValue, value, nameof(PointValue));
        }

        public void Initialize()
        {
            pointIDContainer = new Dictionary<RedPointType, List<PointInfo>>();
        }

        public void Release()
        {
        }
        #endregion

        #region RedPoint
        /// <summary>
        /// Duplicate (type, ID) pairs are ignored even with a different value, so registering ID
        /// "a" with 1 and then with 3 keeps 1.
        /// </summary>
        public void RegisterRedPoint(RedPointType pointType, string itemID, int value = 1)
        {
            if (pointIDContainer.TryGetValue(pointType, out var infoList))
            {
                var info = new PointInfo(pointType, itemID, value);
                if (infoList.Contains(info))
                {
                    return;
                }
                infoList.Add(info);

            }
            else
            {
                infoList = new List<PointInfo>() { new PointInfo(pointType, itemID, value) };
                pointIDContainer.Add(pointType, infoList);
            }
            // For example, with A already set, registering B gives A | B.
            pointValue |= pointType;
            NotifyPropertyChanged(nameof(PointValue));

            // The tutorial callback fires only when a new entry is added.
            if (TutorialManager.Instance && TutorialManager.Instance.OnRedpointChanged != null)
            {
                TutorialManager.Instance.OnRedpointChanged.Invoke();
            }
        }

        /// <summary>
        /// Returns with no change when the type or the entry is unknown; Value takes no part in
        /// matching.
        /// </summary>
        public void UnegisterRedPoint(RedPointType pointType, string itemID, int value = 1)
        {
            if (pointIDContainer.TryGetValue(pointType, out var infoList))
            {
                var info = new PointInfo(pointType, itemID, value);
                if (!infoList.Contains(info))
                {
                    return;
                }
                infoList.Remove(info);
                NotifyPropertyChanged(nameof(PointValue));

            }
            else
            {
                return;
            }

            // Other entries still hold the type, so its bit stays set.
            if (infoList.Count > 0)
            {
                return;
            }
            // Clears only this type's bit; other types stay set.
            PointValue &= ~pointType;

        }
        #endregion


        private Dictionary<RedPointType, List<PointInfo>> pointIDContainer;

        /// <summary>
        /// Equality uses PointType and ID only; Value is carried for counting.
        /// </summary>
        struct PointInfo : IEquatable<PointInfo>
        {
            public RedPointType PointType { get; set; }
            public string ID { get; set; }
            public int Value { get; set; }

            public PointInfo(RedPointType pointType, string id, int value)
            {
                PointType = pointType;
                ID = id;
                Value = value;
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }
                if (!(obj is PointInfo))
                {
                    return false;
                }
                PointInfo info = (PointInfo)obj;
                return Equals(info);
            }

            public override int GetHashCode()
            {
                // The hash combines the same two fields that equality uses, so equal entries hash
                // alike.
                return ID.GetHashCode() ^ PointType.GetHashCode();
            }

            public bool Equals(PointInfo other)
            {
                return PointType == other.PointType && ID == other.ID;
            }
        }

        /// <summary>
        /// For example, entries valued 1 and 3 under one type give 4; an unknown type gives 0.
        /// </summary>
        public int GetRedPointNumber(RedPointType pointType)
        {
            if(pointIDContainer.TryGetValue(pointType, out var infoList))
            {
                int c = 0;
                for (int i = 0; i < infoList.Count; i++)
                {
                    c += infoList[i].Value;
                }
                return c;

            }
            return 0;
        }

        /// <summary>
        /// True on the first target with an entry under the type; the probe value of 1 does not
        /// affect matching, since equality ignores Value.
        /// </summary>
        public bool CheckContainsTarget(RedPointType pointType,IEnumerable<string> targets)
        {
            if (pointIDContainer.TryGetValue(pointType, out var infoList))
            {
                foreach (var target in targets)
                {
                    if (infoList.Contains(new PointInfo(pointType, target, 1)))
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        static readonly ILogger logger = new UnityLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
