/*
 * Identifies a queued scene event by type and ID for equality and hashing, while order alone sets
 * its sort position.
 */
using System;

namespace Dravetix.IdleZombie
{
	public class PendingEventArgs : IComparable<PendingEventArgs>, IComparable
	{
		public ScenePendingEvent eventType;
		public string eventID;
		public int order;

		public override int GetHashCode()
		{
			return eventID.GetHashCode() ^ (int)eventType;
		}

		public int CompareTo(object obj)
		{
			// Anything that is not a PendingEventArgs compares as equal.
			if (!(obj is PendingEventArgs))
			{
				return 0;
			}
			return (obj as PendingEventArgs).order.CompareTo(order);
		}

		public int CompareTo(PendingEventArgs other)
		{
			// Reversed, so List.Sort puts a larger order first.
			return other.order.CompareTo(order);
		}

		public override bool Equals(object obj)
		{
			var other = obj as PendingEventArgs;
			if (other == null)
			{
				return false;
			}
			return eventType == other.eventType && eventID == other.eventID;
		}
	}
}
