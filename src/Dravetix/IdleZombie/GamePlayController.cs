/*
 * Queues scene events and plays them one receiver at a time, with player input off and the
 * tutorial locked until the queue is empty. Receivers subscribe per event through the dictionary,
 * and NotifyPendingSceneEvent enqueues each event once. TriggerPendingSceneEvent sorts the queue
 * and hands the head event to its first receiver. Each receiver reports back through
 * OnCurrentSceneEventComplete, which moves on to the next receiver and then to the next queued
 * event. Initialize must run before any other call, because every collection except the batcher
 * list starts out null.
 */
using System;
using System.Collections.Generic;

using Dravetix.DataBinding;

using UnityEngine;
using Dravetix.Data;
using System.Linq;

namespace Dravetix.IdleZombie
{
	public class GamePlayController : BindableObject, IViewModel, IItemDetail
	{
		public string ViewModel { get { return "GamePlayController"; } }
		public bool IsNormal { get { return false; } }
		public string ItemName { get { return itemDetail?.ItemName; } }
		public string IconName { get { return itemDetail?.IconName; } }
		public string Description { get { return itemDetail?.Description; } }
		public ItemType ItemType { get { return itemDetail == null ? ItemType.Equipment : itemDetail.ItemType; } }
		public string SkinName { get { return ""; } }
		public List<PendingEventArgs> ScenePendingEvents { get { return scenePendingEvents; } }

		/// <summary>
		/// Invoked with true when a round of events starts and with false once the whole queue has
		/// been played.
		/// </summary>
		internal Action<bool> OnProcessEvent;

		/// <summary>
		/// Keys compare by event type and ID, so separate instances with the same type and ID share
		/// one receiver list.
		/// </summary>
		Dictionary<PendingEventArgs, List<IPendingEventReceiver>> pendingEventDictionary;
		List<PendingEventArgs> scenePendingEvents;
		List<PendingEventArgs> unlockPendingEvents;
		/// <summary>
		/// Receivers still waiting for the event being played; each one is removed from this list
		/// before it is called.
		/// </summary>
		List<IPendingEventReceiver> pendingEventReceivers;

		string cacheEventID;
		IItemDetail itemDetail;
		PendingEventArgs currentEvent;
		IPendingEventReceiver currentReceiver;
		List<SpriteRendererStaticBatch> batchers = new List<SpriteRendererStaticBatch>();

		public void Initialize()
		{
			pendingEventDictionary = new Dictionary<PendingEventArgs, List<IPendingEventReceiver>>();
			scenePendingEvents = new List<PendingEventArgs>();
			unlockPendingEvents = new List<PendingEventArgs>();
			pendingEventReceivers = new List<IPendingEventReceiver>();
		}

		/// <summary>
		/// Drops subscriptions and queued events; the current receiver and the receivers still
		/// waiting are not touched.
		/// </summary>
		public void Release()
		{
			pendingEventDictionary.Clear();
			scenePendingEvents.Clear();
		}

		public void RegisterPendingEventReceiver(PendingEventArgs pendingEvent, IPendingEventReceiver eventReceiver)
		{
			List<IPendingEventReceiver> receivers = null;
			if (!pendingEventDictionary.TryGetValue(pendingEvent, out receivers))
			{
				pendingEventDictionary.Add(pendingEvent, new List<IPendingEventReceiver>() { eventReceiver });
				return;
			}
			receivers.Add(eventReceiver);
		}

		public void UnregisterPendingEventReceiver(PendingEventArgs pendingEvent, IPendingEventReceiver eventReceiver)
		{
			List<IPendingEventReceiver> receivers = null;
			if (!pendingEventDictionary.TryGetValue(pendingEvent, out receivers))
			{
				return;
			}
			receivers.Remove(eventReceiver);
			// An event whose last receiver leaves is removed, so a key in the dictionary normally
			// holds a non-empty list.
			if (receivers.Count == 0)
			{
				pendingEventDictionary.Remove(pendingEvent);
			}
		}

		public void NotifyPendingSceneEvent(PendingEventArgs pendingEvent, bool topMost = false)
		{
			// Duplicates are found with Equals, so notifying the same type and ID again does
			// nothing, even if its order differs.
			if (scenePendingEvents.Contains(pendingEvent))
			{
				return;
			}
			if (topMost)
			{
				scenePendingEvents.Insert(0, pendingEvent);
			}
			else
			{
				scenePendingEvents.Add(pendingEvent);
			}
		}

		public void TriggerPendingSceneEvent()
		{
			if (scenePendingEvents.Count == 0)
			{
				return;
			}
			// CompareTo is reversed, so higher order values come first: orders 1, 5 and 3 play as
			// 5, 3, 1.
			scenePendingEvents.Sort();
			var ev = scenePendingEvents[0];
			List<IPendingEventReceiver> receivers;
			// If the first event has no receivers, only that event is dropped and the next is
			// triggered.
			if (!pendingEventDictionary.TryGetValue(ev, out receivers))
			{
				scenePendingEvents.RemoveAt(0);
				TriggerPendingSceneEvent();
				return;
			}
			if (OnProcessEvent != null)
			{
				OnProcessEvent(true);
			}
			// Copied into a separate list, so later registrations change the dictionary's lists
			// but not the receivers already lined up.
			pendingEventReceivers.Clear();
			pendingEventReceivers.AddRange(receivers);
			scenePendingEvents.RemoveAt(0);

			// Input stays off until OnAllSceneEventProcessed turns it back on.
			ScreenManagerEx.Instance.SetInputState(ViewModel, false);

			// An empty receiver list goes straight to completion handling, which moves on to the
			// next queued event.
			if (pendingEventReceivers.Count == 0)
			{
				OnCurrentSceneEventComplete();
				return;
			}

			currentEvent = ev;
			TutorialManager.Instance.lockTutorial = true;
			currentReceiver = pendingEventReceivers[0];
			pendingEventReceivers.RemoveAt(0);
			// The completion callback chains into OnCurrentSceneEventComplete; this first call
			// passes true as the third argument, and later receivers get false.
			currentReceiver.OnReceiveEvent(OnCurrentSceneEventComplete, true, true);
		}

		public bool ContainsPendingEvent(ScenePendingEvent eventType)
		{
			// Matches on event type alone and ignores the ID.
			return scenePendingEvents.Find(x => x.eventType == eventType) != null;
		}

		public bool ContainsPendingEvent(PendingEventArgs args)
		{
			return scenePendingEvents.Contains(args);
		}

		/// <summary>
		/// Only the current receiver is cancelled; input, the tutorial lock and the queue stay as
		/// TriggerPendingSceneEvent left them.
		/// </summary>
		public void CancelCurrentAction()
		{
			if (currentReceiver != null)
			{
				currentReceiver.CancelEvent();
				currentReceiver = null;
			}
		}

		public void ClearPendingAction()
		{
			scenePendingEvents.Clear();
		}

		public bool IsDoingEvent()
		{
			return currentReceiver != null;
		}

		/// <summary>
		/// Returns the dictionary's own list, so editing it changes the subscriptions.
		/// </summary>
		public List<IPendingEventReceiver> TryGetReceiver(PendingEventArgs args)
		{
			if (pendingEventDictionary.ContainsKey(args))
			{
				return pendingEventDictionary[args];
			}
			return null;
		}

		public void RegisterBatcher(SpriteRendererStaticBatch batcher)
		{
			if (batchers.Contains(batcher))
			{
				return;
			}
			batchers.Add(batcher);
		}

		public void UnregisterBatcher(SpriteRendererStaticBatch batcher)
		{
			batchers.Remove(batcher);
		}

		void OnAllSceneEventProcessed()
		{
			ScreenManagerEx.Instance.SetInputState(ViewModel, true);
			SceneCameraController.Instance.ResumeCameraSize();
			ResumeState();

			if (OnProcessEvent != null)
			{
				OnProcessEvent(false);
			}
		}

		void ResumeState()
		{
			TutorialManager.Instance.lockTutorial = false;
			currentReceiver = null;
			currentEvent = null;
		}

		void OnMsgBoxResultCallback(MessageBoxResult result)
		{
			switch (result)
			{
				case MessageBoxResult.Ok:
					break;
				case MessageBoxResult.Cancel:
					break;
				case MessageBoxResult.Yes:
					break;
				case MessageBoxResult.Dummy:
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// While receivers remain for the current event, the next one is called. Otherwise the head
		/// of the queue is taken as it stands, without sorting again, so an event inserted with
		/// topMost during playback goes next.
		/// </summary>
		void OnCurrentSceneEventComplete()
		{
			if (pendingEventReceivers == null || pendingEventReceivers.Count == 0)
			{
				if (scenePendingEvents.Count == 0)
				{
					pendingEventReceivers.Clear();
					OnAllSceneEventProcessed();
					return;
				}
				var ev = scenePendingEvents[0];
				scenePendingEvents.RemoveAt(0);
				List<IPendingEventReceiver> receivers;
				// An event with no receivers is skipped by calling this method again for the next
				// event.
				if (!pendingEventDictionary.TryGetValue(ev, out receivers))
				{
					pendingEventReceivers.Clear();
					OnCurrentSceneEventComplete();
					return;
				}
				pendingEventReceivers.AddRange(receivers);
				currentEvent = ev;
			}
			currentReceiver = pendingEventReceivers[0];
			pendingEventReceivers.RemoveAt(0);
			currentReceiver.OnReceiveEvent(OnCurrentSceneEventComplete, true, false);
		}

		/// <summary>
		/// Turns input off again and advances as if the current receiver had finished.
		/// </summary>
		public void ExitDetail()
		{
			ScreenManagerEx.Instance.SetInputState(ViewModel, false);
			OnCurrentSceneEventComplete();
		}
	}
}
