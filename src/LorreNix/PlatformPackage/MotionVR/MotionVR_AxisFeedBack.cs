/*
 * Each frame, this draws a live view of the motion platform's state. A cursor is placed on a 2D
 * area from the current logical modifiers, and a second cursor on a 1D slider from Heave. The area
 * outlines come from the current directional factors, and the text fields show values scaled by
 * the current settings' maximum amplitudes. Update reads everything through MotionVR_Manager's
 * static accessors, and when no manager instance exists it falls back to centred cursors and
 * default outlines. Labels are written only once, in Start, in English or French depending on the
 * I2 Localization language at that moment.
 */
using UnityEngine.UI.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace LorreNix.PlatformPackage.MotionVR
{
    public class MotionVR_AxisFeedBack : MonoBehaviour
    {
        #region Variables

        // 2D Axis Panel
        public UILineRenderer area2Axis;

        // 1D Axis Panel
        public Slider area1AxisTop;
        public Slider area1AxisBottom;

        // 2D Axis Feedback cursor component
        public RectTransform cursor2Axis;

        // 1D Axis Feedback cursor component
        public Slider cursor1Axis;

        // Information Panel
        public Text TextInformations;
        public Text informationFrontLabel;
        public Text informationFrontValue;
        public Text informationFrontMax;
        public Text informationRearLabel;
        public Text informationRearValue;
        public Text informationRearMax;
        public Text informationLeftLabel;
        public Text informationLeftValue;
        public Text informationLeftMax;
        public Text informationRightLabel;
        public Text informationRightValue;
        public Text informationRightMax;
        public Text informationTopLabel;
        public Text informationTopValue;
        public Text informationTopMax;
        public Text informationBottomLabel;
        public Text informationBottomValue;
        public Text informationBottomMax;
        // Translation
        string translation_informations = "Informations";
        /// <summary>
        /// French defaults; Start overwrites all seven through Translations before any label is
        /// written.
        /// </summary>
        string translation_front = "Avant";
        string translation_rear = "Arrière";
        string translation_left = "Gauche";
        string translation_right = "Droite";
        string translation_top = "Haut";
        string translation_bottom = "Bas";

        private Coroutine C_SmoothRefresh;

        #endregion

        #region Unity Methods

        /// <summary>
        /// Translations must run before the label assignments, otherwise the labels would show the
        /// defaults above.
        /// </summary>
        void Start()
        {
            Translations();
            TextInformations.text = translation_informations;
            informationFrontLabel.text = translation_front;
            informationRearLabel.text = translation_rear;
            informationLeftLabel.text = translation_left;
            informationRightLabel.text = translation_right;
            informationTopLabel.text = translation_top;
            informationBottomLabel.text = translation_bottom;
        }

        /// <summary>
        /// Without a manager, the 2D cursor sits at (0.5, 0.5). The 1D cursor maps Heave from -1..1
        /// to 0..1 via (Heave + 1) / 2, so Heave -0.5 gives 0.25 and a missing manager gives 0.5.
        /// </summary>
        void Update()
        {
            // 2D Axis Panel
            Place2DCursor(cursor2Axis, MotionVR_Manager.instance != null ? MotionVR_Manager.GetModifiers().ToNormalizedVector2() : Vector2.one / 2f);
            Refresh2DAxisPanel();

            // 1D Axis Panel
            Place1DCursor(cursor1Axis, MotionVR_Manager.instance != null ? (MotionVR_Manager.GetModifiers().Heave + 1) / 2 : 0.5f);
            Refresh1DAxisPanel();

            // Information Panel
            if (gameObject != null && gameObject.activeSelf)
            {
                RefreshInformationsPanel();
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Front, rear, left and right factors scale the four halves of the outline; with no
        /// manager or no factors, the outline is the full unit circle.
        /// </summary>
        void Refresh2DAxisPanel()
        {
            if (MotionVR_Manager.instance != null && MotionVR_Manager.GetCurrentFactors() != null)
            {
                FillLineRenderer(MotionVR_Manager.GetCurrentFactors().Factor_Front,
                    MotionVR_Manager.GetCurrentFactors().Factor_Rear, MotionVR_Manager.GetCurrentFactors().Factor_Left,
                    MotionVR_Manager.GetCurrentFactors().Factor_Right);
            }
            else
            {
                FillLineRenderer(1, 1, 1, 1);
            }
        }

        void Refresh1DAxisPanel()
        {
            if (MotionVR_Manager.instance != null && MotionVR_Manager.GetCurrentFactors() != null)
            {
                // The slider gets the inverse of the factor, floored at 0.05: factor 0.3 gives
                // 0.7, and factor 1 gives 0, clamped to 0.05. The no-manager branch therefore
                // matches any factor of 0.95 or more.
                area1AxisTop.normalizedValue = Mathf.Clamp(1 - MotionVR_Manager.GetCurrentFactors().Factor_Up, 0.05f, 1f);
                area1AxisBottom.normalizedValue = Mathf.Clamp(1 - MotionVR_Manager.GetCurrentFactors().Factor_Down, 0.05f, 1f);
            }
            else
            {
                area1AxisTop.normalizedValue = 0.05f;
                area1AxisBottom.normalizedValue = 0.05f;
            }
        }

        /// <summary>
        /// Builds pointsCount + 1 points so the last one (360°) repeats the first (0°) and closes
        /// the loop. Each point is on a unit circle whose x is scaled by the left or right factor
        /// and whose y by the front or rear factor, then mapped from -1..1 into 0..1.
        /// </summary>
        void FillLineRenderer(float frontFactor = 1, float rearFactor = 1, float leftFactor = 1, float rightFactor = 1, int pointsCount = 60)
        {
            Vector2[] points = new Vector2[pointsCount + 1];
            for (int i = 0; i < points.Length; i++)
            {
                // Despite its name, rad holds degrees; with 60 points, the step is 6°.
                float rad = i * 360f / pointsCount;
                // At exactly 90° or 270° the right factor is picked, but cos is about 0 there, so
                // the choice of boundary has no visible effect; the same holds for y at 0° and
                // 180°.
                float x = Mathf.Cos(rad * Mathf.Deg2Rad) * ((rad > 90 && rad < 270) ? leftFactor : rightFactor);
                float y = Mathf.Sin(rad * Mathf.Deg2Rad) * ((rad > 0 && rad < 180) ? frontFactor : rearFactor);
                // Example: at 90° with front factor 0.5, (0, 0.5) becomes (0.5, 0.75).
                points[i] = (new Vector2(x, y) + Vector2.one) / 2;
            }
            area2Axis.Points = points;
        }

        /// <summary>
        /// Treats localAnchor as a point in the parent's normalized space and keeps it inside a
        /// circle of radius 0.5 around the centre. Example: (1, 1) becomes offset (0.5, 0.5) with
        /// length 0.707, which is rescaled to (0.354, 0.354), giving anchor (0.854, 0.854).
        /// </summary>
        void Place2DCursor(RectTransform cursor, Vector2 localAnchor)
        {
            localAnchor -= new Vector2(0.5f, 0.5f);
            if (localAnchor.magnitude > 0.5f)
                localAnchor = localAnchor.normalized * 0.5f;
            // Setting both anchors to the same point moves the cursor as a single point rather
            // than stretching it.
            cursor.anchorMin = cursor.anchorMax = localAnchor + new Vector2(0.5f, 0.5f);
        }

        void Place1DCursor(Slider cursor, float value)
        {
            // Keeps the handle slightly inside the track, so 0 shows as 0.025 and 1 as 0.975.
            cursor.normalizedValue = Mathf.Clamp(value, 0.025f, 0.975f);
        }

        /// <summary>
        /// With PlatformType.None, nothing is written, so the texts keep their last values.
        /// Otherwise each signed axis is split into two positive readouts scaled by the maximum
        /// amplitude. Example: MAX_PITCH_AMPLITUDE 10 and Pitch -0.35 give front "0.0" and rear
        /// "3.5".
        /// </summary>
        void RefreshInformationsPanel()
        {
            switch (MotionVR_UserSettings.GetPlatformType())
            {
                case PlatformType.None:
                    break;
                default:
                    LogicalModifiers modifiers = MotionVR_Manager.GetModifiers();
                    informationFrontValue.text = ((modifiers.Pitch > 0) ? (MotionVR_Manager.GetCurrentSettings().MAX_PITCH_AMPLITUDE) * modifiers.Pitch : 0).ToString("F1");
                    informationRearValue.text = ((modifiers.Pitch < 0) ? -(MotionVR_Manager.GetCurrentSettings().MAX_PITCH_AMPLITUDE) * modifiers.Pitch : 0).ToString("F1");
                    informationLeftValue.text = ((modifiers.Roll < 0) ? -(MotionVR_Manager.GetCurrentSettings().MAX_ROLL_AMPLITUDE) * modifiers.Roll : 0).ToString("F1");
                    informationRightValue.text = ((modifiers.Roll > 0) ? (MotionVR_Manager.GetCurrentSettings().MAX_ROLL_AMPLITUDE) * modifiers.Roll : 0).ToString("F1");
                    informationTopValue.text = ((modifiers.Heave > 0) ? (MotionVR_Manager.GetCurrentSettings().MAX_HEAVE_AMPLITUDE) * modifiers.Heave : 0).ToString("F1");
                    informationBottomValue.text = ((modifiers.Heave < 0) ? -(MotionVR_Manager.GetCurrentSettings().MAX_HEAVE_AMPLITUDE) * modifiers.Heave : 0).ToString("F1");

                    // Pitch and roll maxima get a degree suffix; the heave maxima below are shown
                    // without a unit.
                    informationFrontMax.text = MotionVR_Manager.GetCurrentSettings().MAX_PITCH_AMPLITUDE.ToString("F1") + " °";
                    informationRearMax.text = MotionVR_Manager.GetCurrentSettings().MAX_PITCH_AMPLITUDE.ToString("F1") + " °";
                    informationLeftMax.text = MotionVR_Manager.GetCurrentSettings().MAX_ROLL_AMPLITUDE.ToString("F1") + " °";
                    informationRightMax.text = MotionVR_Manager.GetCurrentSettings().MAX_ROLL_AMPLITUDE.ToString("F1") + " °";
                    informationTopMax.text = MotionVR_Manager.GetCurrentSettings().MAX_HEAVE_AMPLITUDE.ToString("F1");
                    informationBottomMax.text = MotionVR_Manager.GetCurrentSettings().MAX_HEAVE_AMPLITUDE.ToString("F1");
                    break;
            }
        }

        void Translations()
        {
            translation_informations = Translation("Informations", "Informations");
            translation_front = Translation("Front", "Avant");
            translation_rear = Translation("Rear", "Arrière");
            translation_left = Translation("Left", "Gauche");
            translation_right = Translation("Right", "Droite");
            translation_top = Translation("Up", "Haut");
            translation_bottom = Translation("Down", "Bas");
        }

        /// <summary>
        /// French is returned only when the current language is exactly "French"; any other
        /// language gets English.
        /// </summary>
        string Translation(string en, string fr)
        {
            if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
            {
                return fr;
            }
            return en;
        }

        /// <summary>
        /// In French, the value stays in centimetres. Otherwise it becomes feet from about 30.48 cm
        /// upward, and inches below that. Example: 50 gives "1.64" (ft), and 20 gives "7.87"
        /// (inches).
        /// </summary>
        string UnitConversion_cm_or_inch_and_feet(float value, bool showUnit = false, string format = "F2")
        {
            // Assuming that you have a value in centimeters IMPERIAL unity should be in inches and feets (adapt this for YOUR specific usecase)
            if (I2.Loc.LocalizationManager.CurrentLanguage == "French")
            {
                return value.ToString(format) + (showUnit ? " cm" : string.Empty);
            }
            else
            {
                if (value * 0.0328084f >= 1)
                {
                    return ((value * 0.0328084f)).ToString(format) + (showUnit ? " ft" : string.Empty);
                }
                else
                {
                    return (value * 0.393701f).ToString(format) + (showUnit ? " \"" : string.Empty);
                }
            }
        }

        #endregion
    }
}
