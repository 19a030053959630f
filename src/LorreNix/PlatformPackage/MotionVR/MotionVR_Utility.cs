/*
 * Converts a Transform's orientation and height into normalised pitch, roll and heave modifiers,
 * applies per-direction factors, and chooses the modifiers the platform should follow. Pitch and
 * roll are signed angles between the Transform's axes and their projections on the horizontal
 * plane. GetLogicalModifiersMixed checks emergency stop, manager override, manual control and
 * flexible mode in that order. Many paths return LogicalModifiers.Zero when a system, settings or
 * Transform is missing.
 */
using System.IO.Ports;
using System.Linq;
using UnityEngine;
using static LorreNix.PlatformPackage.MotionVR.MotionVR_Manager;

namespace LorreNix.PlatformPackage.MotionVR
{
	public static class MotionVR_Utility
	{
		/// <summary>
		/// Heave is measured from a zero base height here. The current system's settings then turn
		/// the factored modifiers into logical values.
		/// </summary>
		public static LogicalValues TransformToLogicalValue(Transform targetTransform, MotionVR_Factors factors)
		{
			LogicalModifiers logicalModifiers = TransformToLogicalModifiers(targetTransform);
			LogicalModifiers validatedLogicalModifiers = ApplyFactorsToLogicalModifiers(logicalModifiers, factors);
			return LogicalModifiersToLogicalValues(validatedLogicalModifiers);
		}

		public static LogicalModifiers TransformToLogicalModifiers(Transform targetTransform, Vector3 basePosition = default(Vector3))
		{
			if (!IsCurrentSystemValid())
			{
				return LogicalModifiers.Zero;
			}
			float pitch;
			float roll;
			MotionVR_Settings settings = GetCurrentSettings();
			if(settings == null)
			{
				return LogicalModifiers.Zero;
			}
			if (!PitchAndRollFromTransform(targetTransform, out pitch, out roll))
			{
				return LogicalModifiers.Zero;
			}

			// Both angles are scaled by 0.9 before normalising. With a coefficient of 1 and a
			// maximum of 15°, a 10° tilt becomes 9°, giving 0.6.
			pitch *= 0.9f;
			roll *= 0.9f;
			
			// Heave is the raw height above basePosition.y, divided by MAX_HEAVE_AMPLITUDE in the
			// same way as the angles.
			float heave = targetTransform.position.y - basePosition.y;
			return new LogicalModifiers(
				settings.COEFFICIENT_PITCH_AMPLITUDE * pitch / settings.MAX_PITCH_AMPLITUDE,
				settings.COEFFICIENT_ROLL_AMPLITUDE * roll / settings.MAX_ROLL_AMPLITUDE,
				settings.COEFFICIENT_HEAVE_AMPLITUDE * heave / settings.MAX_HEAVE_AMPLITUDE);
		}

		public static bool PitchAndRollFromTransform(Transform targetTransform, out float pitch, out float roll)
		{
			if (targetTransform == null)
			{
				pitch = 0f;
				roll = 0f;
				return false;
			}

			// A vertical forward or right axis projects to a zero vector, and SignedAngle then
			// returns 0 for that axis.
			Vector3 onGround_forward = new Vector3(targetTransform.forward.x, 0f, targetTransform.forward.z).normalized;
			Vector3 onGround_right = new Vector3(targetTransform.right.x, 0f, targetTransform.right.z).normalized;

			// Pitch is measured about the Transform's right axis and negated. Roll is measured
			// about its forward axis and kept as is.
			pitch = -SignedAngle(targetTransform.forward, onGround_forward, targetTransform.right);
			roll = SignedAngle(targetTransform.right, onGround_right, targetTransform.forward);
			return true;
		}

		public static LogicalModifiers ApplyFactorsToLogicalModifiers(LogicalModifiers logicalModifiers, MotionVR_Factors factors)
		{
			if (logicalModifiers == null || factors == null)
			{
				return LogicalModifiers.Zero;
			}

			// The factor for each axis is chosen by sign: positive pitch uses Factor_Front, while
			// zero or negative uses Factor_Rear; right/left and up/down work the same way. For
			// example, pitch 0.5 with Factor_Front 0.8 gives 0.4.
			return new LogicalModifiers(
				logicalModifiers.pitch * (logicalModifiers.pitch > 0 ? factors.Factor_Front : factors.Factor_Rear),
				logicalModifiers.roll * (logicalModifiers.roll > 0 ? factors.Factor_Right : factors.Factor_Left),
				logicalModifiers.heave * (logicalModifiers.heave > 0 ? factors.Factor_Up : factors.Factor_Down)
				);
		}

		public static LogicalValues LogicalModifiersToLogicalValues(LogicalModifiers logicalModifiers)
		{
			return MotionVR_Manager.GetCurrentSystem().motionVR_Settings.ConvertModifiersToLogicalValues(logicalModifiers);
		}

		public static float SignedAngle(Vector3 from, Vector3 to, Vector3 axis)
		{
			// project both vectors on the plane normal.
			// theory of projection: https://en.wikipedia.org/wiki/Projection_(linear_algebra)
			Vector3 projectedFrom = ProjectPointOnPlane(Vector3.zero, axis, from);
			Vector3 projectedTo = ProjectPointOnPlane(Vector3.zero, axis, to);

			// get cross, and decide sign based on objective
			// objective is here to obtain an angular difference and not only an absolute value
			Vector3 cross = Vector3.Cross(projectedFrom, projectedTo);
			// A zero cross product means the projections are parallel, opposite, or of zero
			// length. All of these return 0, so exactly opposite vectors also read as 0.
			if(cross == Vector3.zero)
				return 0;
			float angle = Vector3.Angle(projectedFrom, projectedTo);
			// The result is positive when the cross product points with axis and negative when it
			// points against it.
			if (Vector3.Angle(cross, axis) > 90)
			{
				return -angle;
			}
			else
			{
				return angle;
			}
		}

		public static Vector3 ProjectPointOnPlane(Vector3 plane_origin, Vector3 plane_normal, Vector3 point)
		{
			// Projected point formula explained: https://en.wikipedia.org/wiki/Vector_projection

			Vector3 normalized_plane_normal = plane_normal.normalized; // b
			Vector3 ab = point - plane_origin; // a
												//|a1|=|a|.cos(θ) where θ is the angle between a and b
												// but as it is a scalar product and we have normalized b
												// we can simply use a.dot(b) -> |a|.|b|.cos(θ) -> |a|.cos(θ) -> |a1|
			float dot = Vector3.Dot(ab, normalized_plane_normal);

			// plane_origin only shifts the distance. Callers here pass Vector3.zero, so this
			// removes the component of point along the normal.
			return point - dot * normalized_plane_normal;
		}

		public static LogicalModifiers GetLogicalModifiersMixed(bool platformFullyInitialized,
																bool emergencyStop,
																bool overridedByManager,
																bool flexibleModeEnabled,
																bool manuallyControlled,
																LogicalModifiers currentLogicalModifiers,
																LogicalModifiers overridedLogicalModifiers,
																ref LogicalModifiers wantedLogicalModifiers,
																bool special_applyFactorsOnFlexibleModeOnly,
																bool special_allowFlexibleModeMixAnteroPosterior,
																float special_percentageFlexibleModeMixAnteroPosterior,
																bool special_allowFlexibleModeMixMedioLateral,
																float special_percentageFlexibleModeMixMedioLateral)
		{
			// instance is MotionVR_Manager.instance through the static import. Null, not Zero, is
			// returned until the platform is fully initialised.
			if(instance == null || !platformFullyInitialized)
				return null;

			// Emergency stop keeps the current output, while wanted is still refreshed by applying
			// the factors to itself.
			if (emergencyStop)
			{
				wantedLogicalModifiers = ApplyFactorsToLogicalModifiers(wantedLogicalModifiers, GetCurrentFactors());
				return currentLogicalModifiers ?? LogicalModifiers.Zero;
			}

			if (overridedByManager)
			{
				wantedLogicalModifiers = ApplyFactorsToLogicalModifiers(wantedLogicalModifiers, GetCurrentFactors());
				return overridedLogicalModifiers ?? LogicalModifiers.Zero;
			}

			// Manual control replaces wanted with the factored input and returns that.
			if (manuallyControlled)
			{
				wantedLogicalModifiers = ApplyFactorsToLogicalModifiers(GetModifiersFromInput(), GetCurrentFactors());
				return wantedLogicalModifiers ?? LogicalModifiers.Zero;
			}

			// When special_applyFactorsOnFlexibleModeOnly is set, applied is the same object as
			// wanted and stays unfactored, so the factors reach only the flexible values.
			LogicalModifiers applied = special_applyFactorsOnFlexibleModeOnly ? wantedLogicalModifiers : ApplyFactorsToLogicalModifiers(wantedLogicalModifiers, GetCurrentFactors());

			if(flexibleModeEnabled)
			{
				// The flexible values are factored in every case.
				LogicalModifiers flexible = ApplyFactorsToLogicalModifiers(instance.FlexibleMode.GetLogicalValuesFromStaticVRSystem(), GetCurrentFactors());

				// Each allowed axis is mixed with Lerp, where 0 keeps applied and 1 takes
				// flexible; heave stays applied. For example, applied pitch 0.4, flexible 0.8 and
				// 0.25 give 0.5. These branches write into the object wanted refers to, which the
				// caller also holds.
				if (special_allowFlexibleModeMixAnteroPosterior && special_allowFlexibleModeMixMedioLateral)
				{
					wantedLogicalModifiers.Pitch = Mathf.Lerp(applied.Pitch, flexible.Pitch, special_percentageFlexibleModeMixAnteroPosterior);
					wantedLogicalModifiers.Roll = Mathf.Lerp(applied.Roll, flexible.Roll, special_percentageFlexibleModeMixMedioLateral);
					wantedLogicalModifiers.Heave = applied.Heave;
				}
				else if (special_allowFlexibleModeMixAnteroPosterior)
				{
					wantedLogicalModifiers.Pitch = Mathf.Lerp(applied.Pitch, flexible.Pitch, special_percentageFlexibleModeMixAnteroPosterior);
					wantedLogicalModifiers.Roll = applied.Roll;
					wantedLogicalModifiers.Heave = applied.Heave;
				}
				else if (special_allowFlexibleModeMixMedioLateral)
				{
					wantedLogicalModifiers.Pitch = applied.Pitch;
					wantedLogicalModifiers.Roll = Mathf.Lerp(applied.Roll, flexible.Roll, special_percentageFlexibleModeMixMedioLateral);
					wantedLogicalModifiers.Heave = applied.Heave;
				}
				else
				{
					// When no axis may mix, flexible replaces wanted entirely, heave included.
					wantedLogicalModifiers = flexible;
				}

				return wantedLogicalModifiers ?? LogicalModifiers.Zero;
			}

			// On the default path, the factored or raw value becomes both the stored target and
			// the returned one.
			wantedLogicalModifiers = applied;

			return wantedLogicalModifiers ?? LogicalModifiers.Zero;
		}
	}
}
