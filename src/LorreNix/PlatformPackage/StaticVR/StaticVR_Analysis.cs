/*
 * Holds three platform helpers. StaticVR_Analysis turns a stream of 2D positions into running
 * statistics: mean, min-to-max amplitude, path length over a smoothed copy of the track, and
 * per-axis frequencies from direction reversals. StaticVR_Inputs takes the left and right
 * platforms' tick readings, subtracts the tared baselines stored in the user settings, and derives
 * per-sensor, per-side and total weights, weight shares, centres of pressure in 0..1 and a clamped
 * -1..1 axis. StaticVR_ModelInfo keeps one static size and centre-gap pair, chosen from per-model
 * presets.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace LorreNix.PlatformPackage.StaticVR
{
    [Serializable]
    public class StaticVR_Analysis
    {
        /// <summary>
        /// Public results, all recomputed on each AddNewPosition and zeroed by Reset.
        /// </summary>
        public Vector2 averagePosition = Vector2.zero;
        public Vector2 movementAmplitude = Vector2.zero;
        public Vector2 movementFrequency = Vector2.zero;
        public float movementLength = 0;

        /// <summary>
        /// Number of positions received, used as the divisor of the running mean.
        /// </summary>
        private int _nbValue = 0;
        /// <summary>
        /// Extreme sentinels, so the first position sets both the minimum and the maximum.
        /// </summary>
        private Vector2 _movementMin = new Vector2(float.MaxValue, float.MaxValue);
        private Vector2 _movementMax = new Vector2(float.MinValue, float.MinValue);

        /// <summary>
        /// Raw positions and their smoothed counterparts grow by one entry per position until
        /// Reset; neither list is trimmed.
        /// </summary>
        private List<Vector2> _positionsList = new List<Vector2>();
        private List<Vector2> _positionsListSmoothed = new List<Vector2>();

        /// <summary>
        /// One sample per detected reversal on that axis; each sample is 1 over the seconds since
        /// the previous reversal.
        /// </summary>
        private List<float> frequencyListX = new List<float>();
        private List<float> frequencyListY = new List<float>();

        /// <summary>
        /// Reset sets these to the current time; before any Reset they hold DateTime's default
        /// value.
        /// </summary>
        private DateTime _lastInversionReceptionTimeX = new DateTime();
        private DateTime _lastInversionReceptionTimeY = new DateTime();

        public StaticVR_Analysis() { }

        /// <summary>
        /// Restores every statistic to its starting state so a new measurement can begin.
        /// </summary>
        public void Reset()
        {
            _nbValue = 0;
            movementLength = 0;
            averagePosition = Vector2.zero;
            movementAmplitude = Vector2.zero;
            movementFrequency = Vector2.zero;

            _movementMin = new Vector2(float.MaxValue, float.MaxValue);
            _movementMax = new Vector2(float.MinValue, float.MinValue);

            _positionsList = new List<Vector2>();
            _positionsListSmoothed = new List<Vector2>();

            frequencyListX = new List<float>();
            frequencyListY = new List<float>();

            _lastInversionReceptionTimeX = DateTime.Now;
            _lastInversionReceptionTimeY = DateTime.Now;
        }

        public void AddNewPosition(Vector2 position)
        {
            _nbValue++;
            // Incremental mean. Example: mean (1,1) after one value; adding (3,5) gives ((1,1)·1 +
            // (3,5)) / 2 = (2,3).
            averagePosition = (averagePosition * (_nbValue - 1) + position) / _nbValue;

            _movementMin.x = Mathf.Min(_movementMin.x, position.x);
            _movementMin.y = Mathf.Min(_movementMin.y, position.y);

            _movementMax.x = Mathf.Max(_movementMax.x, position.x);
            _movementMax.y = Mathf.Max(_movementMax.y, position.y);

            // Width of the bounding box of all positions so far, per axis.
            movementAmplitude = _movementMax - _movementMin;

            _positionsList.Add(position);

            // Smooths using at most the 50 latest raw positions, so path length and reversal
            // detection react to the smoothed track rather than raw jitter.
            _positionsListSmoothed.Add(WeightedAverage(_positionsList, 50));

            if (_positionsListSmoothed.Count > 1)
            {
                // Path length adds the straight-line step between the two latest smoothed points.
                Vector2 positionChange = _positionsListSmoothed[_positionsListSmoothed.Count - 1] - _positionsListSmoothed[_positionsListSmoothed.Count - 2];
                movementLength += positionChange.magnitude;

                if (_positionsListSmoothed.Count > 2)
                {
                    Vector2 previousPositionChange = _positionsListSmoothed[_positionsListSmoothed.Count - 2] - _positionsListSmoothed[_positionsListSmoothed.Count - 3];
                    DateTime currentTime = DateTime.Now;

                    float deltaTime = (float)(currentTime - _lastInversionReceptionTimeX).TotalSeconds;
                    // A reversal is counted only when two consecutive steps have strictly opposite
                    // signs on that axis; a zero step never counts.
                    if (previousPositionChange.x * positionChange.x < 0)
                    {
                        frequencyListX.Add(1f / deltaTime);
                        _lastInversionReceptionTimeX = currentTime;
                    }
                    deltaTime = (float)(currentTime - _lastInversionReceptionTimeY).TotalSeconds;
                    if (previousPositionChange.y * positionChange.y < 0)
                    {
                        frequencyListY.Add(1f / deltaTime);
                        _lastInversionReceptionTimeY = currentTime;
                    }
                }
            }

            // Mean of all reversal samples so far, or zero before the first reversal.
            movementFrequency.x = Average(frequencyListX);
            movementFrequency.y = Average(frequencyListY);
        }

        public void AddNewNormalizedPosition(Vector2 position)
        {
            // Maps 0..1 to -1..1 on each axis: 0 becomes -1, 0.5 becomes 0, 1 becomes 1.
            AddNewPosition((position * 2 - Vector2.one));
        }

        /// <summary>
        /// Uses dynamic arithmetic, so T must support + and division by an int at run time. Returns
        /// default(T) for an empty list and the single element unchanged for one.
        /// </summary>
        T Average<T>(List<T> list)
        {
            if (list == null || list.Count == 0)
                return default(T);
            if (list.Count == 1)
                return list[0];

            dynamic sum = list[0];

            for (int i = 1; i < list.Count; i++)
            {
                sum = sum + list[i];
            }
            return (T)(sum / list.Count);
        }

        /// <summary>
        /// Linear weights over the latest count items, newest weighted count and oldest weighted 1.
        /// With three items: (3·newest + 2·middle + 1·oldest) / 6.
        /// </summary>
        T WeightedAverage<T>(List<T> list, int maxCount)
        {
            int count = Mathf.Min(maxCount, list.Count);
            if (list == null || count == 0)
                return default(T);
            if (count == 1)
                return list[0];

            float weightSum = count;
            dynamic sum = Mult(list[list.Count - 1], count);

            for (int j = 1; j < count; j++)
            {
                sum = sum + Mult(list[list.Count - 1 - j], count - j);
                weightSum += count - j;
            }
            return (T)(sum / weightSum);
        }

        /// <summary>
        /// Multiplies through dynamic; non-positive factors return the value unchanged.
        /// WeightedAverage only passes factors from 1 upward.
        /// </summary>
        T Mult<T>(T a, int v)
        {
            if (v <= 0)
                return a;
            return (T)((dynamic)a * v);
        }
    }

    /// <summary>
    /// Every weight here is a current reading minus the tared baseline, so values are relative to
    /// the last Tare.
    /// </summary>
    [Serializable]
    public class StaticVR_Inputs
    {

        /// <summary>
        /// Stores the current smoothed readings of both platforms as the baselines and saves the
        /// settings, so later weights start from zero.
        /// </summary>
        public void Tare()
        {
            StaticVR_Manager.GetUserSettings().LeftBaseline = StaticVR_Manager.GetLeftPlatformTickInformation(true);
            StaticVR_Manager.GetUserSettings().RightBaseline = StaticVR_Manager.GetRightPlatformTickInformation(true);
            Solvira.Correctif.Tare.Save(StaticVR_Manager.GetUserSettings());
        }

        /// <summary>
        /// Same result as GetTotalWeight.
        /// </summary>
        public float GetWeight(bool smooth)
        {
            return GetTotalWeight(smooth);
        }

        public float GetTotalWeight(bool smooth)
        {
            return GetLeftWeight(smooth) + GetRightWeight(smooth);
        }

        public float GetLeftWeight(bool smooth)
        {
            return GetLeftFrontWeight(smooth) + GetLeftRearWeight(smooth);
        }

        public float GetRightWeight(bool smooth)
        {
            return GetRightFrontWeight(smooth) + GetRightRearWeight(smooth);
        }

        public float GetFrontWeight(bool smooth)
        {
            return GetLeftFrontWeight(smooth) + GetRightFrontWeight(smooth);
        }

        public float GetRearWeight(bool smooth)
        {
            return GetLeftRearWeight(smooth) + GetRightRearWeight(smooth);
        }

        /// <summary>
        /// Returns 0 below the user's minimal weight, which also keeps a near-zero total out of the
        /// divisor.
        /// </summary>
        public float GetLeftPercentage(bool smooth)
        {
            if (GetTotalWeight(smooth) < StaticVR_Manager.GetUserSettings().minimalWeight)
                return 0;

            return GetLeftWeight(smooth) / GetTotalWeight(smooth);
        }

        public float GetRightPercentage(bool smooth)
        {
            if (GetTotalWeight(smooth) < StaticVR_Manager.GetUserSettings().minimalWeight)
                return 0;

            return GetRightWeight(smooth) / GetTotalWeight(smooth);
        }

        public float GetFrontPercentage(bool smooth)
        {
            if (GetTotalWeight(smooth) < StaticVR_Manager.GetUserSettings().minimalWeight)
                return 0;

            return GetFrontWeight(smooth) / GetTotalWeight(smooth);
        }

        public float GetRearPercentage(bool smooth)
        {
            if (GetTotalWeight(smooth) < StaticVR_Manager.GetUserSettings().minimalWeight)
                return 0;

            return GetRearWeight(smooth) / GetTotalWeight(smooth);
        }

        /// <summary>
        /// Subtracts the left baseline from the left reading, then takes one sensor; the other
        /// per-sensor getters follow the same pattern.
        /// </summary>
        public float GetLeftFrontLeftWeight(bool smooth)
        {
            return (StaticVR_Manager.GetLeftPlatformTickInformation(smooth) - StaticVR_Manager.GetUserSettings().LeftBaseline).value_FrontLeft;
        }
        public float GetLeftFrontRightWeight(bool smooth)
        {
            return (StaticVR_Manager.GetLeftPlatformTickInformation(smooth) - StaticVR_Manager.GetUserSettings().LeftBaseline).value_FrontRight;
        }
        public float GetLeftRearLeftWeight(bool smooth)
        {
            return (StaticVR_Manager.GetLeftPlatformTickInformation(smooth) - StaticVR_Manager.GetUserSettings().LeftBaseline).value_RearLeft;
        }
        public float GetLeftRearRightWeight(bool smooth)
        {
            return (StaticVR_Manager.GetLeftPlatformTickInformation(smooth) - StaticVR_Manager.GetUserSettings().LeftBaseline).value_RearRight;
        }

        public float GetRightFrontLeftWeight(bool smooth)
        {
            return (StaticVR_Manager.GetRightPlatformTickInformation(smooth) - StaticVR_Manager.GetUserSettings().RightBaseline).value_FrontLeft;
        }
        public float GetRightFrontRightWeight(bool smooth)
        {
            return (StaticVR_Manager.GetRightPlatformTickInformation(smooth) - StaticVR_Manager.GetUserSettings().RightBaseline).value_FrontRight;
        }
        public float GetRightRearLeftWeight(bool smooth)
        {
            return (StaticVR_Manager.GetRightPlatformTickInformation(smooth) - StaticVR_Manager.GetUserSettings().RightBaseline).value_RearLeft;
        }
        public float GetRightRearRightWeight(bool smooth)
        {
            return (StaticVR_Manager.GetRightPlatformTickInformation(smooth) - StaticVR_Manager.GetUserSettings().RightBaseline).value_RearRight;
        }

        /// <summary>
        /// Sums sensors across one edge of a single platform: here both left-edge sensors of the
        /// left platform; the getters below pair front/rear or left/right the same way.
        /// </summary>
        public float GetLeftLeftWeight(bool smooth)
        {
            return GetLeftFrontLeftWeight(smooth) + GetLeftRearLeftWeight(smooth);
        }
        public float GetLeftRightWeight(bool smooth)
        {
            return GetLeftFrontRightWeight(smooth) + GetLeftRearRightWeight(smooth);
        }
        public float GetLeftFrontWeight(bool smooth)
        {
            return GetLeftFrontLeftWeight(smooth) + GetLeftFrontRightWeight(smooth);
        }
        public float GetLeftRearWeight(bool smooth)
        {
            return GetLeftRearLeftWeight(smooth) + GetLeftRearRightWeight(smooth);
        }

        public float GetRightLeftWeight(bool smooth)
        {
            return GetRightFrontLeftWeight(smooth) + GetRightRearLeftWeight(smooth);
        }
        public float GetRightRigthWeight(bool smooth)
        {
            return GetRightFrontRightWeight(smooth) + GetRightRearRightWeight(smooth);
        }
        public float GetRightFrontWeight(bool smooth)
        {
            return GetRightFrontLeftWeight(smooth) + GetRightFrontRightWeight(smooth);
        }
        public float GetRightRearWeight(bool smooth)
        {
            return GetRightRearLeftWeight(smooth) + GetRightRearRightWeight(smooth);
        }

        /// <summary>
        /// x is the share of weight on the right-hand sensors and y the share on the front ones,
        /// each clamped to 0..1. Below 2 units of weight it returns the centre (0.5, 0.5).
        /// </summary>
        public Vector2 GetLeftCenterOfPressure(bool smooth)
        {
            if (GetLeftWeight(smooth) < 2)
                return new Vector2(0.5f, 0.5f);

            return new Vector2(
                Mathf.Clamp01(GetLeftRightWeight(smooth) / GetLeftWeight(smooth)),
                Mathf.Clamp01(GetLeftFrontWeight(smooth) / GetLeftWeight(smooth))
            );
        }

        public Vector2 GetRigthCenterOfPressure(bool smooth)
        {
            if (GetRightWeight(smooth) < 2)
                return new Vector2(0.5f, 0.5f);

            return new Vector2(
                Mathf.Clamp01(GetRightRigthWeight(smooth) / GetRightWeight(smooth)),
                Mathf.Clamp01(GetRightFrontWeight(smooth) / GetRightWeight(smooth))
            );
        }

        /// <summary>
        /// Places both platforms' centres of pressure in one frame whose extent is size plus gap,
        /// then averages them by each platform's weight. Example with size (123,238) and gap
        /// (183,0): x centres of 0.5 land at 61.5/306 ≈ 0.20 and 244.5/306 ≈ 0.80, exactly 183
        /// apart, and equal weights give 0.5.
        /// </summary>
        public Vector2 GetGlobalCenterOfPressure(bool smooth)
        {
            if (GetTotalWeight(smooth) < 2)
                return new Vector2(0.5f, 0.5f);

            // Calculation of the polyhedron points
            Vector2 leftPlatformPoint = GetLeftCenterOfPressure(smooth);
            Vector2 rightPlatformPoint = GetRigthCenterOfPressure(smooth);

            Vector2 platformSize = StaticVR_Manager.GetPlatformsSize();
            Vector2 platformSizeWithGap = StaticVR_Manager.GetPlatformsSize() + StaticVR_Manager.GetPlatformsGap();

            Vector2 leftPlatformCenterPointInCamSpace = new Vector2(leftPlatformPoint.x * (platformSize.x / platformSizeWithGap.x), leftPlatformPoint.y * (platformSize.y / platformSizeWithGap.y));
            // The right point is shifted by the gap before scaling; with a zero y gap, y is left
            // unchanged.
            Vector2 rightPlatformCenterPointInCamSpace = new Vector2((platformSizeWithGap.x - platformSize.x + rightPlatformPoint.x * platformSize.x) / platformSizeWithGap.x, (rightPlatformPoint.y * platformSize.y + (platformSizeWithGap.y - platformSize.y)) / platformSizeWithGap.y);


            // Computation of the mean center of pressure from platform center of pressure and platform weight
            Vector2 globalCenterOfPressure = (leftPlatformCenterPointInCamSpace * GetLeftWeight(smooth) + rightPlatformCenterPointInCamSpace * GetRightWeight(smooth)) / GetTotalWeight(smooth);

            // Clamped again in case the weighted mean drifts outside 0..1.
            return new Vector2(Mathf.Clamp01(globalCenterOfPressure.x), Mathf.Clamp01(globalCenterOfPressure.y));
        }


        /// <summary>
        /// Maps the global centre of pressure to -1..1, applies the MotionVR factor, then
        /// multiplies by sensitivity and clamps. Example: centre (0.75, 0.5) with sensitivity 2
        /// gives (0.5, 0), then (1, 0).
        /// </summary>
        public Vector2 GetAxis(bool smooth)
        {
            // Returns zero when there is no manager instance, or when all platforms are reading
            // but the total weight is under the minimal weight.
            if ((GetTotalWeight(smooth) < StaticVR_Manager.GetUserSettings().minimalWeight && StaticVR_Manager.GetState() == StaticVR_Manager.PlatformState.AllPlatformsReading) ||
                StaticVR_Manager.instance == null)
                return Vector2.zero;


            Vector2 globalAxis = (GetGlobalCenterOfPressure(smooth) * 2 - Vector2.one);

            // Scales the axis for the MotionVR model only, before sensitivity is applied.
            if (StaticVR_Manager.instance.CurrentPlatformModel == Model.MotionVR)
                globalAxis = Vector2.Scale(globalAxis, StaticVR_Manager.MotionVRFactor);
            //  #### Take into account the sensitivity ####
            Vector2 finalAxis = new Vector2(Mathf.Clamp(StaticVR_Manager.instance.sensitivity * globalAxis.x, -1, 1), Mathf.Clamp(StaticVR_Manager.instance.sensitivity * globalAxis.y, -1, 1));

            return new Vector2(Mathf.Clamp(finalAxis.x, -1, 1), Mathf.Clamp(finalAxis.y, -1, 1));
        }
    }

    /// <summary>
    /// Size and gap are static, so a single model's values apply to the whole program at any time.
    /// </summary>
    public class StaticVR_ModelInfo
    {
        public static Vector2 staticVRSize = new Vector2(123, 238);
        public static Vector2 staticVRGap = new Vector2(183, 0);

        public static Vector2 staticVR_3_Size = new Vector2(138, 293);
        public static Vector2 staticVR_3_Gap = new Vector2(271.6f, 0);

        public static Vector2 motionVRSize = new Vector2(215, 340);
        public static Vector2 motionVRGap = new Vector2(277, 0);

        /// <summary>
        /// Creating an instance overwrites the shared static values for every user, not just that
        /// instance.
        /// </summary>
        public StaticVR_ModelInfo(Vector2 size, Vector2 spaceBetweenCenters)
        {
            Size = size;
            GapBetweenCenters = spaceBetweenCenters;
        }

        public static Vector2 Size { get; private set; }
        public static Vector2 GapBetweenCenters { get; private set; }

        /// <summary>
        /// Each preset setter replaces both values together, so size and gap always come from the
        /// same model.
        /// </summary>
        public static void SetStaticVRInfo()
        {
            Size = staticVRSize;
            GapBetweenCenters = staticVRGap;
        }

        public static void SetStaticVR_3_Info()
        {
            Size = staticVR_3_Size;
            GapBetweenCenters = staticVR_3_Gap;
        }

        public static void SetMotionVRInfo()
        {
            Size = motionVRSize;
            GapBetweenCenters = motionVRGap;
        }
    }
}
