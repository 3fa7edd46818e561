/*
 * Gives the UI the lock state of one level and round entry by comparing its static LevelData with
 * the player's LevelMessage. SetMessage swaps the message and its subscription and re-raises
 * everything, and a Round change re-raises CurrentState.
 */
using Dravetix.DataBinding;
using Dravetix.Data;
using Dravetix.LocalServer;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class LevelItemModel : BindableObject
    {
        private LevelData nestData;
        private LevelMessage nestMessage;

        public enum State
        {
            Lock,
            Unlock,
            Current
        }

        public State CurrentState
        {
            get { return ItemState(); }
        }

        public LevelItemModel(LevelData data)
        {
            nestData = data;
        }

        public LevelItemModel(LevelData data, LevelMessage message)
        {
            nestData = data;
            SetMessage(message);
        }

        public void SetMessage(LevelMessage message)
        {
            if (nestMessage != null)
            {
                nestMessage.PropertyChanged -= NestMessageOnPropertyChanged;
            }

            nestMessage = message;
            if (nestMessage != null)
            {
                nestMessage.PropertyChanged += NestMessageOnPropertyChanged;
            }

            NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// Only Round triggers a refresh; a Level change alone raises nothing here.
        /// </summary>
        private void NestMessageOnPropertyChanged(object sender, string property)
        {
            if (property == "Round")
            {
                NotifyPropertyChanged("CurrentState");
            }
        }

        /// <summary>
        /// Compares level first, then round, and needs a message set. For message level 3 round 2:
        /// data 3/2 is Current, 3/4 is Lock, 2/9 is Unlock and 4/1 is Lock.
        /// </summary>
        private State ItemState()
        {
            if (nestData.Level > nestMessage.Level)
            {
                return State.Lock;
            }
            if (nestData.Level < nestMessage.Level)
            {
                return State.Unlock;
            }

            if (nestData.Round > nestMessage.Round)
            {
                return State.Lock;
            }

            if (nestData.Round == nestMessage.Round)
            {
                return State.Current;
            }

            return State.Unlock;
        }
    }
}
