/*
 * Reapplies sortingOrder to the assigned renderer every frame, in edit mode too.
 */
using UnityEngine;

namespace Dravetix.IdleZombie
{
	[ExecuteInEditMode]
	public class SortingLayerModifier : MonoBehaviour
    {
		public Renderer renderer;
		public int sortingOrder;


		void Update()
		{
			if( !renderer )
			{
				return;
			}

			renderer.sortingOrder = sortingOrder;
		}
	}
}
