/*
 * Orbits a scene camera around focusCenter using screen drags, zooms it with a two-finger pinch,
 * and runs timed camera moves. LateUpdate drives it in a fixed order each frame: the position and
 * orthographic size focus effect, then zoom, then the angle and distance focus target, then
 * follow, then the drag orbit. The drag handlers only record screen positions, and LateUpdate
 * turns them into yaw and pitch once per frame. The state field decides which of these may run:
 * Follow and FocusEffect block the idle orbit refresh, and any non-Idle state blocks free pinch
 * zoom. The class can also render the scene without the itemsMask layers into a render texture for
 * use as a background.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dravetix.Data;
using Dravetix.LocalServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Dravetix.IdleZombie
{

    public class SceneCameraController : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler,
        IPointerClickHandler
    {
        public Transform focusCenter;
        public Camera sceneCamera;
        public Vector2 angleYRange = new Vector2(-30, 30);
        public float x_Speed = 200;
        public float y_Speed = 200;
        [Header("Camera size change speed")] public float sizeFollowSpeed;

        public Vector2 sizeRange;
        public float focusDistance = 4f;
        public bool freeDistance;
        public Vector2 distanceRange;
        public float followSpeed = 20;
        public float resumeWaitTime = 2f;
        [Header("Mouse wheel scale")] public float zoomMoveMultiple = 6f;
        public LayerMask itemsMask;
        public RenderTexture rtt;

        Vector3 deltaPos = Vector3.zero;
        internal bool disableInput;
        bool isDraging;
        Vector3 previousPostion;
        Vector2 previousScreenPos;
        Vector2 currentScreenPos;
        bool beginDrag;
        Vector3 angle;

        Vector4 cameraBounds;
        Transform cameraTransform;
        Vector3 cameraPos;
        Vector3 followPosition;
        float cameraDefaultScale;
        float targetCameraScale;
        float resumeTimer;
        bool markBoundsDirty;
        bool cameraZooming;
        bool rttCreated;


        CameraState state;
        FocusEffectConfig focusEffectConfig;

        FocusTarget focusTargetConfig;
        Vector2 zero = Vector2.zero;
        Timer focusTimer;
        bool focus;
        Action onFocseEnd;
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        public CameraState State => state;

        public enum CameraState
        {
            Idle,
            FocusEffect,
            Follow,
            ResumeSize
        }

        [Serializable]
        public class FocusEffectConfig
        {
            public float effectDuration;
            public float targetCameraSize;
            internal Vector3 targetPosition;
            internal Vector3 targetEuler;
            internal float effectTimer;
        }

        static SceneCameraController instance;

        /// <summary>
        /// Awake sets the instance. Before that runs, the getter falls back to searching the scene.
        /// </summary>
        public static SceneCameraController Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<SceneCameraController>();
                return instance;
            }
        }

        void Awake()
        {
            instance = this;
            state = CameraState.Idle;
            // A 512×512 texture is created only when none is assigned, and rttCreated makes
            // OnDestroy destroy only a texture made here.
            if (rtt == null)
            {
                rtt = new RenderTexture(512, 512, 1, RenderTextureFormat.Default);
               
                rtt.name = "BackgroundRTT";
                rttCreated = true;
            }
            // The current rotation seeds the orbit angles, and the culling mask is kept so
            // SceneCameraActive can restore it.
            angle = sceneCamera.transform.rotation.eulerAngles;
            targetDistance = focusDistance;
            cullingMask = sceneCamera.cullingMask;
        }

        void OnDestroy()
        {
            instance = null;
            if (rttCreated)
                Destroy(rtt);
        }

        void Start()
        {
            // cameraTransform is first set here, so methods that use it need Start to have run.
            cameraTransform = sceneCamera.GetComponent<Transform>();
            Initialize();
        }

        void LateUpdate()
        {
            UpdateFocusEffect();
            UpdateCameraZoom();
            UpdateFocusTarget();
            Vector3 currentPos = cameraTransform.position;
            if (state == CameraState.Follow)
            {
                // The lerp factor is deltaTime times followSpeed. At 0.016 s and 20, about 32% of
                // the remaining gap is closed each frame, which gives an easing approach.
                Vector3 afterTargetPos = Vector3.Lerp(currentPos, followPosition, Time.deltaTime * followSpeed);
                cameraTransform.position = afterTargetPos;
            }

            // With no new drag this frame the orbit is only reapplied when something marked the
            // bounds dirty, and not while a follow or a focus effect moves the camera.
            if (!isDraging)
            {
                if (markBoundsDirty && state != CameraState.Follow && state != CameraState.FocusEffect)
                    UpdateCamera(Vector2.zero);
                return;
            }

            // Drag input is used once per frame: the delta since the last applied position turns
            // the camera, and isDraging is cleared until OnDrag reports a new position.
            UpdateCamera(currentScreenPos - previousScreenPos);
            previousScreenPos = currentScreenPos;
            isDraging = false;
        }

        bool tutorialCompleted;
        float angleChange;
        void UpdateCamera(Vector2 deltaPosition)
        {
            // While a focus target is running, its interpolated angles win over drag input.
            if (disableInput || focus) return;
            
            // Vertical drag changes pitch and is clamped to angleYRange. For example, 10 px × 200
            // × 0.02 s lowers pitch by 40°, and the result is then clamped to -30. Yaw is
            // unbounded here and only wrapped in SetCameraTranform.
            angle.x -= deltaPosition.y * y_Speed * Time.fixedDeltaTime;
            angle.x = Mathf.Clamp(angle.x, angleYRange.x, angleYRange.y);
            angle.y += deltaPosition.x * x_Speed * Time.fixedDeltaTime;
            if (!tutorialCompleted)
            {
                // Accumulated absolute yaw counts toward the rotate-camera tutorial stage. The
                // stage is saved once the total passes 20°, and completion is re-checked on each
                // call until it reports true.
                angleChange += Mathf.Abs(deltaPosition.x) * x_Speed * Time.fixedDeltaTime;
                tutorialCompleted=TutorialManager.Instance.CheckConditionStageStateComplete(ConditionTutorialStage.RotateCamera);
                if (angleChange > 20f)
                    TutorialManager.Instance.SaveConditonTutorialState(ConditionTutorialStage.RotateCamera);
            }
            SetCameraTranform(focusCenter.position, angle, focusDistance);
        }

        /// <summary>
        /// Places the camera focusDistance behind the center along the rotated -Z axis, facing the
        /// center. Angles (0,0,0) with distance 4 around the origin put it at (0,0,-4).
        /// </summary>
        void SetCameraTranform(Vector3 focusCenter, Vector3 angle, float focusDistance)
        {
            angle.y = CheckAngle(angle.y);
            Quaternion quaternion = Quaternion.Euler(angle);
            Vector3 dir = new Vector3(0, 0, -focusDistance);
            Vector3 point = focusCenter;
            Vector3 targetPos = (quaternion * dir) + point;
            cameraTransform.position = targetPos;
            cameraTransform.rotation = quaternion;
        }

        public void SetFocusTarget(FocusTarget focusTarget, Action callBack = null)
        {
            // The focus timer is restarted with the target's duration, and the current orbit
            // becomes the start pose.
            focusTimer.Duration = focusTarget.duation;
            focusTimer.Reset();
            focusTargetConfig = focusTarget;
            // Start pose is the current orbit. Both yaw ends are wrapped, then the start is moved
            // by a turn where that makes the Lerp take the short way.
            focusTargetConfig.angle = angle;
            focusTargetConfig.distance = focusDistance;
            focusTargetConfig.angle.y = CheckAngle(focusTargetConfig.angle.y);
            focusTargetConfig.targetAngle.y = CheckAngle(focusTargetConfig.targetAngle.y);
            // For example, a start of 350° and a target of 10° give 350−10 = 340 > 180, so the
            // start becomes −10° and the turn is 20° instead of 340°.
            if (focusTargetConfig.targetAngle.y - focusTargetConfig.angle.y > 180f)
                focusTargetConfig.angle.y += 360f;
            else if (focusTargetConfig.angle.y - focusTargetConfig.targetAngle.y > 180f)
                focusTargetConfig.angle.y -= 360f;
            // A null callback keeps any callback that is already pending.
            if (callBack != null)
            {
                onFocseEnd = callBack;
            }

            // Setting focus makes UpdateFocusTarget run and makes UpdateCamera ignore drags until
            // the timer ends.
            focus = true;
        }

        /// <summary>
        /// Wraps a yaw into a single turn: −30 becomes 330 and 370 becomes 10.
        /// </summary>
        float CheckAngle(float angle)
        {
            if (angle < 0)
            {
                return angle % 360f + 360f;
            }

            return angle % 360f;
        }

        void UpdateFocusTarget()
        {
            if (!focus)
                return;
            if (focusTargetConfig == null)
                return;
            // The end check runs before the timer advances, so the callback fires on the frame
            // after the last interpolated pose, and only once.
            if (focusTimer.IsEnd)
            {
                if (focus)
                {
                    focus = false;
                    if (onFocseEnd != null)
                    {
                        onFocseEnd();
                        onFocseEnd = null;
                    }
                }
                return;
            }

            focusTimer.Update();
            angle.x = Mathf.Lerp(focusTargetConfig.angle.x, focusTargetConfig.targetAngle.x,
                focusTimer.NormalizedTime);
            angle.y = Mathf.Lerp(focusTargetConfig.angle.y, focusTargetConfig.targetAngle.y,
                focusTimer.NormalizedTime);
            // Distance is interpolated only in free-distance mode, and is clamped to
            // distanceRange.
            if (freeDistance)
            {
                focusDistance = Mathf.Lerp(focusTargetConfig.distance, focusTargetConfig.targetDistance,
                    focusTimer.NormalizedTime);
                focusDistance = Mathf.Clamp(focusDistance, distanceRange.x, distanceRange.y);
            }

            SetCameraTranform(focusCenter.position, angle, focusDistance);
        }

        internal float targetDistance;
        const float zoomDuration = 1f;

        /// <summary>
        /// Setting disTimer to 1 starts a short animated zoom that UpdateCameraZoom plays when the
        /// distance is neither free nor locked.
        /// </summary>
        public void SetDistance(float distance)
        {
            disTimer = 1;
            targetDistance = distance;
        }

        /// <summary>
        /// Unlocking only clears the flag. Locking also starts a zoom toward lockDistance that
        /// takes priority over the other zoom modes.
        /// </summary>
        public void ForceDistance(bool lockDis, float distance)
        {
            disLocked = lockDis;
            if (!lockDis)
                return;

            disTimer = 1;
            lockDistance = distance;
        }

        float disTimer = 0;
        bool disLocked;
        float lockDistance;
        int cullingMask;

        void UpdateCameraZoom()
        {
            if (disableInput) return;
            //强制锁定镜头拉伸
            if (disLocked)
            {
                if (disTimer > 0)
                {
                    // disTimer drops by fixedDeltaTime × zoomMoveMultiple, for example 0.12 per
                    // call. The lerp factor therefore rises 0.12, 0.24 and so on, and its clamp to
                    // 1 on the last step lands exactly on the target.
                    disTimer -= Time.fixedDeltaTime * zoomMoveMultiple;
                    focusDistance = Mathf.Lerp(focusDistance, lockDistance, Mathf.Clamp01(1f - disTimer / zoomDuration));
                }
                return;
            }
            //野外直接拉伸
            if (!freeDistance)
            {
                if (disTimer > 0)
                {
                    disTimer -= Time.fixedDeltaTime * zoomMoveMultiple;
                    focusDistance = Mathf.Lerp(focusDistance, targetDistance,
                        Mathf.Clamp01(1f - disTimer / zoomDuration));
                }

                return;
            }
            
            //菜单以及UI操作下不能拉伸
            if (state != CameraState.Idle)
                return;

            // Outside debugMode, pinch zoom works only on the main menu with no message box open.
            if (!debugMode && ScreenManagerEx.Instance.GetPeekStateName() != ScreenStates.MainMenu)
                return;
            if (!debugMode && !String.IsNullOrEmpty(MessageBoxManager.Instance.CurrentOpenMSG))
                return;
            if (sceneCamera.orthographic)
            {
                cameraZooming = false;
                if (Input.touchCount == 2)
                {
                    Touch touch_1 = Input.GetTouch(0);
                    Touch touch_2 = Input.GetTouch(1);
                    Vector2 previouPos1 = touch_1.position - touch_1.deltaPosition;
                    Vector2 previouPos2 = touch_2.position - touch_2.deltaPosition;
                    float previousDistance = (previouPos1 - previouPos2).magnitude;
                    float currentDistance = (touch_1.position - touch_2.position).magnitude;
                    // A positive value means the fingers moved together. For example, a spread
                    // that goes from 100 to 110 px gives −10, and −10 × 6 takes 60 from the target
                    // size, which shrinks the view and so zooms in.
                    float distance = previousDistance - currentDistance;
                    // An unchanged spread returns early, which also skips the size smoothing for
                    // this frame.
                    if (distance == 0)
                        return;
                    float target = sceneCamera.orthographicSize + distance * zoomMoveMultiple;
                    targetCameraScale = Mathf.Clamp(target, sizeRange.x, sizeRange.y);
                    cameraZooming = true;
                }

                // Smoothing continues after the fingers lift until the size is within 0.001 of the
                // target, and marking the bounds dirty makes LateUpdate reapply the orbit.
                if (cameraZooming || !MathUtility.Approximately(sceneCamera.orthographicSize, targetCameraScale, 0.001f))
                {
                    sceneCamera.orthographicSize = Mathf.Lerp(sceneCamera.orthographicSize, targetCameraScale,
                        Time.deltaTime * sizeFollowSpeed);
                    markBoundsDirty = true;
                }
            }
            else
            {
                cameraZooming = false;
                if (Input.touchCount == 2)
                {
                    Touch touch_1 = Input.GetTouch(0);
                    Touch touch_2 = Input.GetTouch(1);
                    Vector2 previouPos1 = touch_1.position - touch_1.deltaPosition;
                    Vector2 previouPos2 = touch_2.position - touch_2.deltaPosition;
                    float previousDistance = (previouPos1 - previouPos2).magnitude;
                    float currentDistance = (touch_1.position - touch_2.position).magnitude;
                    float distance = previousDistance - currentDistance;
                    if (distance == 0)
                        return;
                    // In perspective mode the pinch changes orbit distance directly, with no
                    // smoothing, clamped to distanceRange.
                    float target = focusDistance + distance * zoomMoveMultiple;
                    focusDistance = Mathf.Clamp(target, distanceRange.x, distanceRange.y);
                    cameraZooming = true;
                }
            }
        }

        void UpdateFocusEffect()
        {
            if (state == CameraState.ResumeSize)
            {
                // ResumeSize waits resumeWaitTime and then starts a new focus effect back to the
                // saved size.
                resumeTimer += Time.deltaTime;
                if (resumeTimer > resumeWaitTime)
                {
                    ResumeCameraSize();
                }

                return;
            }

            if (state != CameraState.FocusEffect)
                return;

            focusEffectConfig.effectTimer += Time.deltaTime;
            if (focusEffectConfig.effectTimer > focusEffectConfig.effectDuration)
            {
                state = CameraState.Idle;
                // When the time runs out, the pose snaps to the exact target. With
                // autoResumeCamera the state goes on to ResumeSize, and that flag is cleared so it
                // applies once.
                cameraTransform.position = focusEffectConfig.targetPosition;
                sceneCamera.orthographicSize = focusEffectConfig.targetCameraSize;
                targetCameraScale = focusEffectConfig.targetCameraSize;
                markBoundsDirty = true;
                if (autoResumeCamera)
                {
                    state = CameraState.ResumeSize;
                    resumeTimer = 0;
                    autoResumeCamera = false;
                }

                return;
            }

            // Each frame lerps from the current pose, not the start pose, so the motion eases out.
            // With a duration of 0.35 and 0.1 s elapsed, t ≈ 0.29 of the remaining gap is covered.
            float t = focusEffectConfig.effectTimer / focusEffectConfig.effectDuration;
            cameraTransform.position =
                Vector3.Lerp(cameraTransform.position, focusEffectConfig.targetPosition, t);
            sceneCamera.orthographicSize =
                Mathf.Lerp(sceneCamera.orthographicSize, focusEffectConfig.targetCameraSize, t);
            markBoundsDirty = true;
        }

        /// <summary>
        /// Makes the target size equal to the current size so zoom smoothing does not move the
        /// camera at startup.
        /// </summary>
        public void Initialize()
        {
            cameraDefaultScale = sceneCamera.orthographicSize;
            targetCameraScale = sceneCamera.orthographicSize;
            markBoundsDirty = true;
        }

        /// <summary>
        /// Stores the position before moving the camera to the origin, so ResumeCamera can put it
        /// back.
        /// </summary>
        public void ResetCamera()
        {
            cameraPos = sceneCamera.transform.position;
            sceneCamera.transform.position = Vector3.zero;
        }

        public void ResumeCamera()
        {
            sceneCamera.transform.position = cameraPos;
        }


        float originalCameraSize;
        bool cameraResized;
        bool autoResumeCamera;

        public void SaveCameraSize()
        {
            originalCameraSize = sceneCamera.orthographicSize;
        }

        public float yMin = -25.7f;

        public void FocusOnTarget(FocusEffectConfig config, bool resume = false, bool saveCameraSize = true, bool maxSize = true)
        {
            // The target is kept at or above yMin, and z is taken from the camera, so only x and y
            // move.
            config.targetPosition.y = config.targetPosition.y < yMin ? yMin : config.targetPosition.y;
            focusEffectConfig = config;
            config.effectTimer = 0;
            config.targetPosition.z = cameraTransform.position.z;
            state = CameraState.FocusEffect;
            // The saved size is taken from the current size when requested or when none exists
            // yet. With maxSize, which is the default, it is then replaced by sizeRange.y.
            if (saveCameraSize || originalCameraSize == 0)
                originalCameraSize = sceneCamera.orthographicSize;
            if (maxSize)
            {
                originalCameraSize = sizeRange.y;
            }

            // cameraResized is what allows a later ResumeCameraSize to act.
            cameraResized = true;
            autoResumeCamera = resume;
            markBoundsDirty = true;
        }


        /// <summary>
        /// Expands the view to the largest size over 0.2 s without moving the camera. It does not
        /// set cameraResized, so no resume follows from it.
        /// </summary>
        public void MaxCameraSize()
        {
            focusEffectConfig = new FocusEffectConfig()
            {
                targetCameraSize = sizeRange.y,
                targetPosition = cameraTransform.position,
                effectDuration = 0.2f,
                effectTimer = 0
            };
            state = CameraState.FocusEffect;
        }

        public void ResumeCameraSize()
        {
            // This does nothing unless a FocusOnTarget came since the last resume, and it clears
            // that flag so the resize back happens only once.
            if (!cameraResized)
                return;
            focusEffectConfig = new FocusEffectConfig()
            {
                targetCameraSize = originalCameraSize,
                targetPosition = cameraTransform.position,
                effectDuration = 0.35f,
                effectTimer = 0
            };
            state = CameraState.FocusEffect;
            cameraResized = false;
        }

        /// <summary>
        /// A nonzero timer starts the effect partway through. With duration 0.3 and timer 0.1, the
        /// first frame already lerps about a third of the way.
        /// </summary>
        public void ResumeCameraSize(float duration, float timer)
        {
            if (!cameraResized)
                return;
            focusEffectConfig = new FocusEffectConfig()
            {
                targetCameraSize = originalCameraSize,
                targetPosition = cameraTransform.position,
                effectDuration = duration,
                effectTimer = timer
            };
            state = CameraState.FocusEffect;
            cameraResized = false;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (disableInput) return;
            if (!beginDrag)
            {
                beginDrag = true;
            }

            previousScreenPos = eventData.pointerCurrentRaycast.screenPosition;
            // UI raycasters are switched off for the drag so the drag is not taken by UI.
            // OnEndDrag turns them back on even when input is disabled.
            foreach (var graphic in graphicRaycaster)
            {
                graphic.enabled = false;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (disableInput) return;
            // Multi-touch is left to pinch zoom so that it does not also rotate.
            if (Input.touchCount > 1) return;
            if (!beginDrag) return;
            // A zero screen position, which an empty raycast result carries, stops the drag for
            // this frame.
            if (eventData.pointerCurrentRaycast.screenPosition == zero)
            {
                isDraging = false;
                return;
            }

            currentScreenPos = eventData.pointerCurrentRaycast.screenPosition;
            isDraging = true;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            foreach (var graphic in graphicRaycaster)
            {
                graphic.enabled = true;
            }

            if (disableInput) return;
            beginDrag = false;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            PassEvent(eventData);
        }

        /// <summary>
        /// Forwards the click to the first object under the pointer, other than this one, that is
        /// tagged HandlePointer, and stops there.
        /// </summary>
        void PassEvent(PointerEventData eventData)
        {
            raycastResults.Clear();
            EventSystem.current.RaycastAll(eventData, raycastResults);
            foreach (RaycastResult iter in raycastResults)
            {
                if (iter.gameObject == gameObject) continue;
                if (iter.gameObject.CompareTag("HandlePointer"))
                {
                    ExecuteEvents.Execute<IPointerClickHandler>(iter.gameObject, eventData,
                        ExecuteEvents.pointerClickHandler);
                    if (iter.gameObject.CompareTag("HandlePointer"))
                        break;
                }
            }
        }

        public GraphicRaycaster[] graphicRaycaster;
        public bool debugMode;

        public void SceneCameraActive(bool enable)
        {
            if (!sceneCamera) return;
            // A mask of 0 renders nothing. Re-enabling restores the mask saved in Awake.
            sceneCamera.cullingMask = enable ? cullingMask : 0;
        }

        [ContextMenu("RenderRTTBackground")]
        public void RenderRTTBackground()
        {
            // Removes the itemsMask layers and renders into rtt. CaptureScreenTask then detaches
            // the texture and disables the camera, so rtt keeps the item-free frame.
            int mask = sceneCamera.cullingMask;
            mask &= ~itemsMask.value;
            sceneCamera.cullingMask = mask;
            sceneCamera.targetTexture = rtt;
            TimeService.Instance.StartTask(CaptureScreenTask());
        }

        /// <summary>
        /// Undoes RenderRTTBackground by adding the item layers back, enabling the camera and
        /// rendering to the screen again.
        /// </summary>
        public void ResumeCameraCullMask()
        {
            int mask = sceneCamera.cullingMask;
            mask |= itemsMask.value;
            sceneCamera.cullingMask = mask;
            sceneCamera.enabled = true;
            sceneCamera.targetTexture = null;
        }

        public void FollowTarget(Transform target, bool flag)
        {
            if (flag == false)
            {
                state = CameraState.Idle;
                return;
            }

            state = CameraState.Follow;
            // The target's position is recorded once, so a target that moves later is not tracked.
            // z stays at the camera's depth.
            followPosition = target.position;
            followPosition.z = cameraTransform.position.z;
        }

        private IEnumerator CaptureScreenTask()
        {
            // Waiting one frame lets the camera render once into rtt before it is detached.
            yield return null;
            sceneCamera.targetTexture = null;
            sceneCamera.enabled = false;
        }
    }
}
