/*
 * Feeds a motion platform each frame with tilt and heave targets, taken either from a scene
 * Transform or from values set by other scripts, and draws editor arrows showing that Transform's
 * facing. Update picks the source through useCustomLogicalModifier and passes the result to
 * MotionVR_Manager.SetLogicalModifier. SendCustomModifiers and StopUsingCustomModifiers flip that
 * flag. StartButton loads a scene, after the initialisation wait described below when a platform
 * is connected. The static instance points at the first controller that woke.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using static LorreNix.PlatformPackage.MotionVR.MotionVR_Manager;

namespace LorreNix.PlatformPackage.MotionVR
{
	public class MotionVR_Controller : MonoBehaviour
	{
		public static MotionVR_Controller instance = null;

		public Transform targetTransform;
		public Vector3 basePosition;

		public bool useCustomLogicalModifier;
		public LogicalModifiers customLogicalModifiers;
		public bool activeOnStart = true;
		public bool useBasePosition = true;
		private LogicalModifiers _currentLogicalModifiers;

		private void Awake()
		{
			// A controller that wakes later leaves instance on the first one and stays alive
			// itself.
			if(instance == null || instance == this)
			{
				instance = this;
			}
		}

		// Start is called before the first frame update
		void Start()
		{
			if (activeOnStart)
				MotionVR_Manager.Activate();
		}

		// Update is called once per frame
		void Update()
		{
			// This runs every frame, so a value set with SendCustomModifiers is resent each frame
			// until StopUsingCustomModifiers switches back to the Transform.
			if (useCustomLogicalModifier)
			{
				_currentLogicalModifiers = GetCustomModifiers();
			}
			else
			{
				_currentLogicalModifiers = GetModifiersFromTransfrom();
			}


			MotionVR_Manager.SetLogicalModifier(_currentLogicalModifiers);
		}

		public LogicalModifiers GetModifiersFromTransfrom()
		{
			// Heave is measured from basePosition's height. The utility returns zero modifiers
			// when it has no valid system, no settings or no Transform.
			return MotionVR_Utility.TransformToLogicalModifiers(targetTransform, basePosition);
		}

		public LogicalModifiers GetCustomModifiers()
		{
			return customLogicalModifiers;
		}

		/// <summary>
		/// This makes the same choice as Update without sending anything. GetCurrentModifiers
		/// instead reads what the manager holds.
		/// </summary>
		public LogicalModifiers GetWantedModifiers()
		{
			if (useCustomLogicalModifier)
			{
				return GetCustomModifiers();
			}
			return GetModifiersFromTransfrom();
		}

		public LogicalModifiers GetCurrentModifiers()
		{
			return MotionVR_Manager.GetModifiers();
		}

		public void SendCustomModifiers(LogicalModifiers modifiers)
		{
			useCustomLogicalModifier = true;
			customLogicalModifiers = modifiers;
		}

		public void StopUsingCustomModifiers()
		{
			useCustomLogicalModifier = false;
		}

		public void StartButton(int sceneIndex)
		{
			StartCoroutine(WaitForMotionVRInit(sceneIndex));
		}

		IEnumerator WaitForMotionVRInit(int sceneIndex)
		{
			// The wait happens only when a valid system reports a connected platform. With no
			// system or no connection the scene loads at once.
			if (MotionVR_Manager.IsCurrentSystemValid() && MotionVR_Manager.GetCurrentSystem().isPlatformConnected)
			{
				yield return new WaitUntil(() => MotionVR_Manager.GetCurrentSystem().isPlatformInitialized);
			}
			SceneManager.LoadScene(sceneIndex);
		}

		private void OnDrawGizmos()
		{
			Gizmos.color = Color.cyan;
			// Every length is halved, so the outline tip sits 1.5 units ahead of targetTransform.
			float coefficient = 0.5f;
			GizmosDrawVerticalArrowPart(3f, 2f, 1f, 2f, 2f, coefficient);
			GizmosDrawVerticalArrowPart(3f, -2f, -1f, 2f, 2f, coefficient);

			GizmosDrawHorizontalArrowPart(3f, 2f, 1f, 2f, 2f, coefficient);
			GizmosDrawHorizontalArrowPart(3f, -2f, -1f, 2f, 2f, coefficient);

			float inset = 0.05f;

			// A second horizontal outline is pulled inward by inset. Its heights shrink by twice
			// the inset, giving a double line.
			GizmosDrawHorizontalArrowPart(3f - inset, 2f - (2f * inset), 1f - inset, 2f - (2f * inset), 2f - inset, coefficient);
			GizmosDrawHorizontalArrowPart(3f - inset, -2f + (2f * inset), -1f + inset, 2f - (2f * inset), 2f - inset, coefficient);
		}

		/// <summary>
		/// Draws one half of an arrow outline in the plane of forward and up as four segments: tip,
		/// barb at heightArrow, shoulder at heightBody, then back onto the axis. With (3, 2, 1, 2,
		/// 2, 0.5) the tip is 1.5 ahead, the barb 0.5 ahead and 1 up, the shoulder 0.5 up, and the
		/// end 1 behind. Negative heights mirror the half below the axis.
		/// </summary>
		private void GizmosDrawVerticalArrowPart(float lengthFront, float heightArrow, float heightBody, float lengthArrow, float lengthBack, float coefficient = 1f)
		{
			Vector3 front = targetTransform.position + targetTransform.forward * lengthFront * coefficient;
			Vector3 junction_0 = targetTransform.position + targetTransform.forward * (lengthFront - lengthArrow) * coefficient + targetTransform.up * heightArrow * coefficient;
			Vector3 junction_1 = targetTransform.position + targetTransform.forward * (lengthFront - lengthArrow) * coefficient + targetTransform.up * heightBody * coefficient;
			Vector3 junction_2 = targetTransform.position + targetTransform.forward * -lengthBack * coefficient + targetTransform.up * heightBody * coefficient;
			Vector3 back = targetTransform.position + targetTransform.forward * -lengthBack * coefficient;
			Gizmos.DrawLine(front, junction_0);
			Gizmos.DrawLine(junction_0, junction_1);
			Gizmos.DrawLine(junction_1, junction_2);
			Gizmos.DrawLine(junction_2, back);
		}

		/// <summary>
		/// Uses the same polyline as the vertical part, offset along right instead of up.
		/// </summary>
		private void GizmosDrawHorizontalArrowPart(float lengthFront, float heightArrow, float heightBody, float lengthArrow, float lengthBack, float coefficient = 1f)
		{
			Vector3 front = targetTransform.position + targetTransform.forward * lengthFront * coefficient;
			Vector3 junction_0 = targetTransform.position + targetTransform.forward * (lengthFront - lengthArrow) * coefficient + targetTransform.right * heightArrow * coefficient;
			Vector3 junction_1 = targetTransform.position + targetTransform.forward * (lengthFront - lengthArrow) * coefficient + targetTransform.right * heightBody * coefficient;
			Vector3 junction_2 = targetTransform.position + targetTransform.forward * -lengthBack * coefficient + targetTransform.right * heightBody * coefficient;
			Vector3 back = targetTransform.position + targetTransform.forward * -lengthBack * coefficient;
			Gizmos.DrawLine(front, junction_0);
			Gizmos.DrawLine(junction_0, junction_1);
			Gizmos.DrawLine(junction_1, junction_2);
			Gizmos.DrawLine(junction_2, back);
		}
	}
}
