/*
 * Plays the same evacuation as a timed animation. The model's own Animator plays the flight, two
 * timers stand in for its length, and a second Animator holds the waiting pose. StartEvacuate
 * resets the fly-in timer and sets the FlyIn flag; when the timer ends, Update fires the reach
 * callback and calls the survivors. EvacuateSuccess counts boardings up, and
 * CharacterEntityController.Evacuate runs once the survivors are aboard. When everyone is aboard,
 * FlyAway starts the fly-out timer, and its end hides the model and fires the completed callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Dravetix.IdleZombie
{
	public class HelicopterController_Anim : MonoBehaviour
	{
		public int survivorNum;

		public FloorEntity fearFloor;
		public FloorEntity speakerFloor;

		public float moveSpeed = 5f;
		public float rotateSpeed = 5f;

		public Animator animator;


		public float flyInDuration;
		public float flyOutDuration;

		public Transform model;
		public Transform[] characterPaths;
		public FocusTarget focusTarget;

		const string flyIn = "FlyIn";
		const string waitAnim = "Wait";

		List<PathPosInfo> characterPathList;

		/// <summary>
		/// Animator on the model itself, driving flight; the public animator field drives the
		/// waiting pose.
		/// </summary>
		private Animator moveAnimator;
		private EvacuateSpeaker speaker;
		public List<PathPosInfo> CharacterPaths { get{return characterPathList;} }
		public int EvacuateNum { get; private set;}

		private FlyState flyState;
		Action reachCallBack;
		Action completedCallBack;

		Timer flyInTimer;
		Timer flyOutTimer;
		/// <summary>
		/// Everyone who must board: unlocked characters plus survivorNum.
		/// </summary>
		private int totalEvacuateNum;

		Quaternion tempRotation;


		static HelicopterController_Anim instance;

		public static HelicopterController_Anim Instance {
			get{ 
				if (instance == null) {
					instance = FindObjectOfType<HelicopterController_Anim> ();
				}
				return instance;
			}
		}

		void Awake()
		{
			instance = this;
			Initialized ();
		}

		void OnDestroy()
		{
			instance = null;
		}
		void Initialized()
		{
			flyState = FlyState.Idle;
			characterPathList = new List<PathPosInfo> ();

			foreach (var item in characterPaths) {
				characterPathList.Add (new PathPosInfo () {
					posInt = fearFloor.posInt,
					pos = item.position,
					onStair = true,
					rotEuler = item.rotation.eulerAngles
				});
			}

			moveAnimator = model.GetComponent<Animator> ();
			model.gameObject.SetActive (false);
			flyInTimer = new Timer (flyInDuration, false);
			flyOutTimer = new Timer (flyOutDuration, false);
		}

		void Update()
		{
			// Only FlyIn and FlyOut do work here; in Idle and Waiting, progress comes from
			// StartEvacuate and EvacuateSuccess.
			if (flyState == FlyState.FlyIn) {
				flyInTimer.Update ();
				if (flyInTimer.IsEnd) {
					flyState = FlyState.Waiting;
					if (reachCallBack != null) {
						reachCallBack ();
						reachCallBack = null;
					}
					animator.SetBool (waitAnim, true);
					CallSurvivor ();
				}
				return;
			}

			if (flyState == FlyState.FlyOut) {
				flyOutTimer.Update ();
				if (flyOutTimer.IsEnd) {
					// Returns to Idle after the fly-out, with the model hidden below.
					flyState = FlyState.Idle;
					if (completedCallBack != null) {
						completedCallBack ();
						completedCallBack = null;
					}
					//撤离结束 相机跟随模式切换
					model.gameObject.SetActive (false);
					if (focusTarget.forceDis) {
						SceneCameraController.Instance.ForceDistance (false, focusTarget.targetDistance);
					}
				}
			}
		}


		[ContextMenu( "TestEvacuate")]
		void TestEvacuate()
		{
			StartEvacuate (CharacterEntityController.Instance.Evacuate, null);
		}


		public void StartEvacuate(Action OnReach, Action OnEvacuateCompleted)
		{
			if (SceneCameraController.Instance) {
				SceneCameraController.Instance.SetFocusTarget (focusTarget, null);
			}
			// With survivors, the characters are sent later by CheckRetreatCompleted; with none,
			// the wrapped reach callback sends them on arrival.
			if (survivorNum > 0) {
				reachCallBack = OnReach;
			} else {
				reachCallBack = () => {
					CharacterEntityController.Instance.Evacuate();
					OnReach ();
				};
			}
			completedCallBack = OnEvacuateCompleted;


			totalEvacuateNum = GetEvacuateNum ();
			// Counts up from zero toward totalEvacuateNum.
			EvacuateNum = 0;
			// Reset before the state change, so Update times the fly-in from zero.
			flyInTimer.Reset ();
			flyState = FlyState.FlyIn;
			model.gameObject.SetActive (true);
			moveAnimator.SetBool (flyIn, true);
			SpeakerWork ();
			if (focusTarget.forceDis) {
				SceneCameraController.Instance.ForceDistance (true, focusTarget.targetDistance);
			}
		}

		int GetEvacuateNum()
		{
			int count = 0;
			foreach (var item in BagManager.Instance.CharacterItemModels) {
				if (item.Value.State >= LocalServer.CharacterState.Unlocked) {
					count += 1;
				}
			}
			count += survivorNum;
			return count;
		}

		void SpeakerWork()
		{
			if (speakerFloor == null) {
				return;
			}
			if (speaker == null) {
				speaker = speakerFloor.GetComponentInChildren<EvacuateSpeaker> ();
			}
			if (speaker == null) {
				return;
			}
			speaker.Work (true);
		}

		public void FlyAway()
		{
			flyState = FlyState.FlyOut;
			flyOutTimer.Reset ();
			moveAnimator.SetBool (flyIn, false);
			animator.SetBool (waitAnim, false);
		}

		public void EvacuateSuccess(CharacterEntity characterEntity)
		{
			EvacuateNum++;

			CheckRetreatCompleted ();
		}

		void CheckRetreatCompleted()
		{
			//撤离幸存者为零不触发
			if (EvacuateNum == survivorNum && survivorNum != 0) {
				CharacterEntityController.Instance.Evacuate ();
			}
			// For example, survivorNum 2 and three unlocked characters give a total of 5: the
			// second success sends the characters, and the fifth starts FlyAway.
			if (EvacuateNum < totalEvacuateNum) {
				return;
			}
				
			FlyAway ();
		}

		void CallSurvivor()
		{
			// Searched for on each arrival; if none is found, no survivors are called.
			CreateSurvival survival = FindObjectOfType<CreateSurvival> ();
			if (survival == null) {
				return;
			}
			survival.StartMission (survivorNum);
		}

		public enum FlyState
		{
			Idle,
			FlyIn,
			FlyOut,
			Waiting
		}
	}
}
