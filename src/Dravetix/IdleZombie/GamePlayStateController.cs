/*
 * Gives access to a single scene instance through a static accessor that Awake sets and OnDestroy
 * clears; when it is unset, the accessor searches the scene.
 */
using UnityEngine;

namespace Dravetix.IdleZombie
{
	public class GamePlayStateController : MonoBehaviour 
	{

		private IInfoContent currentInfoContent;


		private static GamePlayStateController instance;
		public static GamePlayStateController Instance {
			get {
				if (!instance) {
					instance = FindObjectOfType<GamePlayStateController> ();
				}
				return instance;
			}
		}

		void Awake()
		{
			instance = this;
		}

		void OnDestroy()
		{
			instance = null;
		}

		public void UpdateCurrentContent(IInfoContent content)
		{
			
		}
	}
}
