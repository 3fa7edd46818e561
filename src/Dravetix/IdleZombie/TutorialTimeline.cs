/*
 * Plays an intro timeline while the Tutorial_Body stage is pending. Awake instantiates the prefab
 * under this object, pauses its PlayableDirector and hides it. StartTimeline locks camera input,
 * hides disableObjects and plays the director. While it plays, LateUpdate copies the
 * CameraFollowTarget pose onto the scene camera every frame. After duration the director is paused
 * but the camera keeps following; EndTimeline restores the objects, destroys the instance and
 * gives camera input back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

using Dravetix.Data;
namespace Dravetix.IdleZombie
{
    public class TutorialTimeline : MonoBehaviour
    {
        public GameObject timelinePrefab;
        public float duration;
        public GameObject[] disableObjects;

        PlayableDirector timeline;
        GameObject timelineEntity;
        Transform cameraFollowTarget;
        /// <summary>
        /// Stays true from StartTimeline until EndTimeline, even after DelayEnd pauses the
        /// director.
        /// </summary>
        bool isPlaying;
        Coroutine delayPause;

        void Awake()
        {
            if (TutorialManager.Instance.CheckConditionStageStateComplete(ConditionTutorialStage.Tutorial_Body))
            {
                return;
            }
            LoadTimeline();
        }
        /// <summary>
        /// Running in LateUpdate puts the camera copy after the frame's Update calls.
        /// </summary>
        void LateUpdate()
        {
            if (!isPlaying)
                return;
            if (timeline == null)
                return;
            if (cameraFollowTarget == null)
                return;
            if (!SceneCameraController.Instance)
                return;
            UpdateSceneCamera(cameraFollowTarget);
        }
        void UpdateSceneCamera(Transform target)
        {
            SceneCameraController.Instance.sceneCamera.transform.position = target.position;
            SceneCameraController.Instance.sceneCamera.transform.rotation = target.rotation;
        }
        void LoadTimeline()
        {
            timelineEntity = GameObject.Instantiate(timelinePrefab, transform);
            timeline = timelineEntity.GetComponentInChildren<PlayableDirector>();
            if (timeline)
            {
                timeline.Pause();
            }
            cameraFollowTarget = timelineEntity.GetComponentInChildren<CameraFollowTarget>().transform;
            timelineEntity.SetActive(false);
        }
        [ContextMenu("StartTimeline")]
        public void StartTimeline()
        {
            SceneCameraController.Instance.disableInput = true;
            // Snaps the camera to the follow target before the first frame of playback.
            UpdateSceneCamera(cameraFollowTarget);
            foreach (var obj in disableObjects)
            {
                obj.SetActive(false);
            }
            if (timelineEntity)
            {
                timelineEntity.SetActive(true);
            }
            if (timeline)
            {
                timeline.Play();
            }
            isPlaying = true;
            delayPause = StartCoroutine(DelayEnd());
        }

        IEnumerator DelayEnd()
        {
            yield return new WaitForSeconds(duration);
            if (timeline)
            {
                // Pausing holds the current pose; isPlaying stays set, so the camera keeps
                // tracking it.
                timeline.Pause();
            }
        }



        [ContextMenu("EndTimeline")]
        public void EndTimeline()
        {
            StopCoroutine(delayPause);
            delayPause = null;
            foreach (var obj in disableObjects)
            {
                obj.SetActive(true);
            }
            if (timeline)
            {
                timeline.Stop();
            }
            // Clearing timeline and cameraFollowTarget also stops LateUpdate from driving the
            // camera.
            timeline = null;
            cameraFollowTarget = null;
            //动态加载结束以后可以卸载
            Destroy(timelineEntity);
            SceneCameraController.Instance.disableInput = false;
            isPlaying = false;
        }
    }
}
