/*
 * Animates a dropped item to a target over a set time, arcing sideways and scaling up from zero.
 * It then destroys the item and spawns an effect at the target.
 */
using UnityEngine;

namespace Dravetix.IdleZombie
{
	public class ItemDrop : MonoBehaviour
	{
		public AnimationCurve moveCurve;
		public AnimationCurve heightCurve;
		public float maxHeight;
		public float duration;
		public AnimationCurve scaleCurve;
		public SpriteRenderer spriteRenderer;
		public GameObject newFx;

		float timer;

		Vector3 startPosition;

		Vector3 targetPosition;

		Vector3 heightDirection;

		bool moving;

		void Update()
		{
			if (!moving)
			{
				return;
			}
			timer += Time.deltaTime;
			// t is clamped to 1, so the frame that passes the duration still draws the end pose.
			var t = Mathf.Clamp01(timer / duration);

			var pos = Vector3.Lerp(startPosition, targetPosition, moveCurve.Evaluate(t));

			var h = heightCurve.Evaluate(t) * maxHeight;
			pos += h * heightDirection;

			transform.position = pos;

			transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, scaleCurve.Evaluate(t));
			if (timer > duration)
			{
				moving = false;
				timer = 0f;
				Destroy(gameObject, 0.1f);

				transform.localScale = Vector3.one;

				var go = Instantiate(newFx);
				go.transform.position = targetPosition;
			}
		}

		public void DoItemDrop(Vector3 target)
		{
			var dir = target - transform.position;

			// The arc runs at right angles to the travel direction and is turned so that a
			// horizontal move bulges upward. Moving left, (-1,0,0) turned -90° becomes (0,1,0);
			// moving right, (1,0,0) turned +90° is also (0,1,0).
			if (Vector3.Dot(dir, Vector3.left) > 0f)
			{
				heightDirection = Quaternion.Euler(new Vector3(0f, 0f, -90f)) * dir;
			}
			else if (Vector3.Dot(dir, Vector3.left) < 0f)
			{
				heightDirection = Quaternion.Euler(new Vector3(0f, 0f, 90f)) * dir;
			}
			else
			{
				heightDirection = Vector3.up;
			}

			heightDirection.Normalize();

			moving = true;
			timer = 0f;
			startPosition = transform.position;
			targetPosition = target;
		}
	}
}
