/*
 * Context-menu helpers that parse the JSON field into a GradientDataColumn and log either its
 * value for the start and buy counts or the row index reached with the given gold.
 */
using UnityEngine;

using Dravetix;

namespace Dravetix.IdleZombie
{
	public class GradientDataColumnTest : MonoBehaviour 
	{
		public string jsonData;

		public int startHeart;
		public int buyHeart;

		public long goldNumber;

		[ContextMenu("CalculatePrice")]
		public void CalculatePrice()
		{
			var curve = jsonData.FromJson<GradientDataColumn> ();
			Debug.Log(curve.GetValue (startHeart, buyHeart));
		}

		[ContextMenu("CalculateHeart")]
		public void CalculateHeart()
		{
			var curve = jsonData.FromJson<GradientDataColumn> ();
			Debug.Log(curve.CalculateRowIndex(startHeart, goldNumber));
		}
	}
}
