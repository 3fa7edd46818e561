/*
 * Flies a helicopter model along waypoints to evacuate the unlocked characters plus a set number
 * of survivors. Awake turns the transform arrays into position and rotation lists and parks the
 * hidden model at the first fly-in point. StartEvacuate stores the callbacks, counts who must
 * board and queues the fly-in path. Update then steps the model through the queued points, and at
 * the end of the fly-in it fires the reach callback and calls the survivors. Each EvacuateSuccess
 * lowers the count; at zero, FlyAway queues the fly-out path, and reaching its end fires the
 * completed callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Dravetix.IdleZombie
{
	public class HelicopterController : MonoBehaviour
	{

		public int survivorNum;

		public FloorEntity fearFloor;
		public FloorEntity speakerFloor;


		public bool rotControl = true;
		public float moveSpeed = 1f;
		public float rotateSpeed = 2;


		public Transform model;

		const string waitAnim = "Wait";
		/// <summary>
		/// Distance under which the model is snapped onto a waypoint and that waypoint is dropped.
		/// </summary>
		const float normalDic = 0.01f;

		public Transform[] flyInPaths;
		public Transform[] flyOutPaths;
		public Transform[] characterPaths;
		public FocusTarget focusTarget;

		List<PathInfo> flyInPathList;
		List<PathInfo> flyOutPathList;
		List<PathPosInfo> characterPathList;

		/// <summary>
		/// Waypoints still to visit; the head is the current target and is removed on arrival.
		/// </summary>
		List<PathInfo> pathInfos = new List<PathInfo> ();

		private Animator animator;
		private EvacuateSpeaker speaker;
		public List<PathPosInfo> CharacterPaths { get{return characterPathList;} }
		public int EvacuateNum { get; private set;}

		private FlyState flyState;
		/// <summary>
		/// Update does nothing until StartEvacuate sets this.
		/// </summary>
		bool call;
		Action reachCallBack;
		Action completedCallBack;


		Quaternion tempRotation;


		static HelicopterController instance;

		/// <summary>
		/// Searches the scene when Awake has not run yet or the instance has been destroyed.
		/// </summary>
		public static HelicopterController Instance {
			get{ 
				if (instance == null) {
					instance = FindObjectOfType<HelicopterController> ();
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
			call = false;
			flyState = FlyState.Idle;

			flyInPathList = new List<PathInfo> ();
			flyOutPathList = new List<PathInfo> ();
			characterPathList = new List<PathPosInfo> ();

			foreach (var item in flyInPaths) {
				flyInPathList.Add (new PathInfo () {
					position = item.position,
					rotEuler = item.rotation.eulerAngles
				});
			}

			foreach (var item in flyOutPaths) {
				flyOutPathList.Add (new PathInfo () {
					position = item.position,
					rotEuler = item.rotation.eulerAngles
				});
			}


			// Every boarding point carries the fear floor's position and is marked as on a stair.
			foreach (var item in characterPaths) {
				characterPathList.Add (new PathPosInfo () {
					posInt = fearFloor.posInt,
					pos = item.position,
					onStair = true,
					rotEuler = item.rotation.eulerAngles
				});
			}


			animator = model.GetComponentInChildren<Animator> ();
			// Needs at least one fly-in path entry.
			model.transform.position = flyInPathList [0].position;
			if (rotControl) {
				model.transform.rotation = Quaternion.Euler (flyInPathList [0].rotEuler);
			}
			model.gameObject.SetActive (false);

		}

		void Update()
		{
			if (!call) {
				return;
			}

			if (pathInfos.Count == 0) {
				return;
			}

			// When the model comes within 0.01 of the point, it is placed exactly on it, and the
			// frame ends without further movement.
			if (Vector3.Distance (model.position, pathInfos [0].position) < normalDic) {
				model.position = pathInfos [0].position;
				pathInfos.RemoveAt (0);
				if (pathInfos.Count == 0) 
				{
					if (flyState == FlyState.FlyIn) 
					{
						if (reachCallBack != null) {
							reachCallBack ();
							reachCallBack = null;
						}
						CallSurvivor ();
						flyState = FlyState.Waiting;
						animator.SetBool (waitAnim, true);
					} else if (flyState == FlyState.FlyOut) {
						if (completedCallBack != null) {
							completedCallBack ();
							completedCallBack = null;
						}
						//撤离结束 相机跟随模式切换
						if (focusTarget.forceDis) {
							SceneCameraController.Instance.ForceDistance (false, focusTarget.targetDistance);
						}
					}
				}
				return;
			}
			if (rotControl) {
				tempRotation = Quaternion.Euler (pathInfos [0].rotEuler);
				// Lerp eases toward the waypoint's rotation: with rotateSpeed 2 at 60 frames a
				// second, each frame covers about 3% of the remaining angle.
				model.localRotation = Quaternion.Lerp (model.localRotation, tempRotation, rotateSpeed * Time.deltaTime);
			}
			model.position = Vector3.MoveTowards (model.position, pathInfos [0].position, moveSpeed * Time.deltaTime);
		}


		[ContextMenu( "TestEvacuate")]
		void TestEvacuate()
		{
			StartEvacuate (CharacterEntityController.Instance.Evacuate, null);
		}


		/// <summary>
		/// Both callbacks are cleared after they fire, so each start needs its own.
		/// </summary>
		public void StartEvacuate(Action OnReach, Action OnEvacuateCompleted)
		{
			if (SceneCameraController.Instance) {
				SceneCameraController.Instance.SetFocusTarget (focusTarget, null);
			}
			reachCallBack = OnReach;
			completedCallBack = OnEvacuateCompleted;

			flyState = FlyState.FlyIn;

			EvacuateNum = GetEvacuateNum ();
			// Appended after any points that remain, so the model finishes its current path first.
			pathInfos.AddRange (flyInPathList);
			model.gameObject.SetActive (true);
			call = true;
			SpeakerWork ();
			if (focusTarget.forceDis) {
				SceneCameraController.Instance.ForceDistance (true, focusTarget.targetDistance);
			}
		}

		int GetEvacuateNum()
		{
			int count = 0;
			foreach (var item in BagManager.Instance.CharacterItemModels) {
				// Counts by enum order, so any state at or after Unlocked counts. For example,
				// three such characters and survivorNum 2 give 5, and five EvacuateSuccess calls
				// are needed before FlyAway.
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
			// The speaker is looked up once and then reused.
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
			animator.SetBool (waitAnim, false);
			// Update flies this path from wherever the model now is.
			pathInfos.AddRange(flyOutPathList);
		}

		public void EvacuateSuccess(CharacterEntity characterEntity)
		{
			EvacuateNum -= 1;
			CheckRetreatCompleted ();
		}

		void CheckRetreatCompleted()
		{
			// The helicopter waits while anyone is still left to board.
			if (EvacuateNum > 0) {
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

		public class PathInfo
		{
			public Vector3 position;
			public Vector3 rotEuler;
		}
	}
}
