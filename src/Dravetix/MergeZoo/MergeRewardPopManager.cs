/*
 * Spawns floating reward labels in a UI layer over world positions. Each DoRewardPop call with a
 * non-zero value schedules one popup after delayTime times the caller's index, then increments
 * that index. Passing the same variable to several calls therefore staggers the popups. A popup is
 * placed by projecting the world point plus positionOffset through the main camera and back
 * through the UI camera. It then shows the item type's sprite and "+value".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dravetix.Data;
using UnityEngine.UI;
using UnityEngine.Serialization;

namespace Dravetix.MergeZoo
{
	public class MergeRewardPopManager : MonoBehaviour
	{
		public GameObject popPrefab;
		public Transform content;
		public Camera mainCamera;
		public Camera uiCamera;
		public float delayTime = 0.2f;
		public Vector3 positionOffset = new Vector3( 0, 0.5f, 0 );

		public Sprite goldSprite;
		public Sprite healthySprite;

		public static MergeRewardPopManager Instance => instance;

		static MergeRewardPopManager instance;

		[FormerlySerializedAs( "ecologySprite" )]
		public Sprite diamondSprite;
		void Start()
		{
			// The static Instance is null before Start and again after OnDestroy.
			instance = this;
		}

		void OnDestroy()
		{
			instance = null;
		}

		public void DoRewardPop( ItemType type, int value, Vector3 targetPosition, ref int index )
		{
			if( value == 0 )
			{
				return;
			}

			// With delayTime 0.2 and indexes 0, 1 and 2, the popups appear after 0, 0.2 and 0.4 s.
			StartCoroutine( DelayPopReward( type, value, targetPosition, delayTime * index ) );
			index++;
		}

		IEnumerator DelayPopReward( ItemType type, int value, Vector3 targetPosition, float time )
		{
			yield return new WaitForSeconds( time );

			var screenPos = mainCamera.WorldToScreenPoint( targetPosition + positionOffset );
			var uiPos = uiCamera.ScreenToWorldPoint( screenPos );
			// Puts the popup on the content's depth plane.
			uiPos.z = content.position.z;

			var node = GameObject.Instantiate( popPrefab, content );
			node.SetActive( true );
			node.transform.position = uiPos;
			var image = node.GetComponentInChildren<Image>();
			// Diamond and Currency have their own sprites; every other type uses healthySprite.
			var sprite = healthySprite;

			if( type == ItemType.Diamond )
			{
				sprite = diamondSprite;
			}
			else if( type == ItemType.Currency )
			{
				sprite = goldSprite;
			}

			image.sprite = sprite;
			node.GetComponentInChildren<Text>().text = string.Format(string.Format( "+{0}", value ));
		}
	}

}
