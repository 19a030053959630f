/*
 * Platform system in which each override clears MotionVR_Manager's isActive flag or stores the
 * incoming modifiers, then throws NotImplementedException. Any call to it therefore ends in that
 * exception.
 */
using System;
using UnityEngine;
using System.Collections;

namespace LorreNix.PlatformPackage.MotionVR
{
	[Serializable]
	public class MotionVR_System_PS_2RM_150 : MotionVR_System
	{
		// ####################################################### ATTRIBUTES
		#region Attributes

		// ---------------------------------------------------------
		//   PUBLIC ATTRIBUTES
		// ---------------------------------------------------------
		#endregion
		// ####################################################### METHODS
		#region Methods
		// ---------------------------------------------------------
		//   OVERRIDEN METHODS
		// ---------------------------------------------------------
		internal override IEnumerator StartPlatform()
		{
			// The body has no yield, so this method is not an iterator. The exception is thrown as
			// soon as StartPlatform is called, before any coroutine steps.
			MotionVR_Manager.instance.isActive = false;
			throw new NotImplementedException();
		}

		internal override IEnumerator StopPlatform(bool leaveOnStop)
		{
			MotionVR_Manager.instance.isActive = false;
			throw new NotImplementedException();
		}

		internal override void StopPlatformEditor()
		{
			MotionVR_Manager.instance.isActive = false;
			throw new NotImplementedException();
		}

		internal override void SendModifierToPlatform(LogicalModifiers logicalModifiers)
		{
			_wantedLogicalModifiers = logicalModifiers;
			throw new NotImplementedException();
		}
		#endregion
	}
}
