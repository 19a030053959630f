using I2.Loc;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
#pragma warning disable 0168 // variable declared but not used.
#pragma warning disable 0219 // variable assigned but not used.
#pragma warning disable 0414 // private field assigned but not used.

namespace LorreNix.PlatformPackage.MotionVR
{
    public class MotionVR_Manager : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// Singleton instance of the MotionVR Manager
        /// </summary>
        public static MotionVR_Manager instance = null;

        /// <summary>
        /// Return true if the current platform system is active
        /// </summary>
        [HideInInspector]
        public bool isActive;

        /// <summary>
        /// Return true if the current platform system is effective in park position
        /// </summary>
        [HideInInspector]
        public bool isParked;

        [HideInInspector]
        public bool isCentered;

        [HideInInspector]
        public bool isInEmergencyStop;

        // THIS CLASS SAVE THE USER SETTINGS SELECTED BY THE USER.
        public MotionVR_UserSettings userSettings;

        // These are for the configuration of each platform system
        // The user can switch between them.
        [Header("Platforms systems")]
        public MotionVR_System_PS_2RM_150 motionVR_System_PS_2RM_150;
        public MotionVR_System_PS_3TM_1000 motionVR_System_PS_3TM_1000;
        public MotionVR_System_P5MP motionVR_System_P5MP;

        [Header("Globals options")]
        public MotionVR_Factors motionVR_Factors;

        [SerializeField]
        MotionVR_FlexibleMode _motionVR_FlexibleMode;
        public MotionVR_FlexibleMode FlexibleMode
        {
            get
            {
                if (_motionVR_FlexibleMode == null)
                {
                    _motionVR_FlexibleMode = new MotionVR_FlexibleMode();
                }
                return _motionVR_FlexibleMode;
            }
            set
            {
                _motionVR_FlexibleMode = value;
            }
        }

        /// <summary>
        /// Define if the platform is controlled by the Input
        /// </summary>
        public bool isManuallyControlled;

        /// <summary>
        /// The current logicalmodifier at this frame
        /// </summary>
        LogicalModifiers _currentLogicalModifiers;

        /// <summary>
        /// Wanted logicalmodifiers to lerp into during an override of the platform
        /// </summary>
        LogicalModifiers _wantedLogicalModifiers;

        /// <summary>
        /// The current logical modifiers during an override of the platform
        /// </summary>
        LogicalModifiers _overridedLogicalModifiers;

        /// <summary>
        /// Return true if the platform is overrided (neither automatically or manually)
        /// </summary>
        public bool isOverrided;

        /// <summary>
        /// When false you can disable all the MotionVR SDK
        /// </summary>
        public bool activated = true;

        #endregion

        #region Unity Methods

        void Awake()
        {
            // Define the unique singleton instance
            if (instance == null || instance == this)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Call instanciate methods
        /// </summary>
        void Start()
        {
            // Load the user settings
            userSettings = MotionVR_UserSettings.LoadUserSettings();

            // Initialize the state of the platform
            isActive = false;
            isParked = false;
            isCentered = false;
            isInEmergencyStop = false;
            isManuallyControlled = false;

            motionVR_System_P5MP.isPlatformConnected = false;
            motionVR_System_P5MP.isPlatformInitialized = false;
            motionVR_System_P5MP.isPlatformInitializing = false;
            motionVR_System_P5MP.isPlatformStarted = false;
        }

        // Executed when the application is quit
        void OnApplicationQuit()
        {
            // Prevent to close the application until the stop sequence is over.
            if (IsCurrentSystemValid() && GetCurrentSystem().isPlatformConnected && GetCurrentSystem().isPlatformInitialized)
            {
                Application.CancelQuit();
            }

            // Call the stopping sequence of the current platform
            if (isActive)
            {
                StartCoroutine(GetCurrentSystem().StopPlatform(true));
            }
        }

        #endregion

        #region Functions

        public static bool IsCurrentSystemValid()
        {
            return instance != null && MotionVR_UserSettings.GetPlatformType() != PlatformType.None;
        }

        /// <summary>
        /// Return the current platform system railed to userSettings
        /// </summary>
        public static MotionVR_System GetCurrentSystem()
        {
            if (instance == null)
            {
                Debug.LogError("<color=#FF7A00><b>[MotionVR]</b></color> GetCurrentSystem: Invalid MotionVR_Manager instance");
                return null;
            }

            switch (MotionVR_UserSettings.GetPlatformType())
            {
                case PlatformType.MotionSystem_PS_2RM_150:
                    return instance.motionVR_System_PS_2RM_150;

                case PlatformType.MotionSystem_PS_3TM_1000:
                    return instance.motionVR_System_PS_3TM_1000;

                case PlatformType.ProSimu_P5MP:
                    return instance.motionVR_System_P5MP;
                default:
                    Debug.LogError("<color=#FF7A00><b>[MotionVR]</b></color> GetCurrentSystem: Unknown platform: " + MotionVR_UserSettings.GetPlatformType().ToString());
                    return null;
            }
        }

        /// <summary>
        /// Return the current platform settings
        /// </summary>
        public static MotionVR_Settings GetCurrentSettings()
        {
            MotionVR_System motionVR_System = GetCurrentSystem();
            if (motionVR_System == null)
            {
                Debug.LogError("<color=#FF7A00><b>[MotionVR]</b></color> GetCurrentSettings: Invalid motionVR_System");
                return null;
            }

            return GetCurrentSystem().motionVR_Settings;
        }

        /// <summary>
        /// Return the user settings
        /// </summary>
        /// <returns></returns>
        public static MotionVR_UserSettings GetUserSettings()
        {
            if (instance == null)
            {
                return new MotionVR_UserSettings();
            }

            return instance.userSettings;
        }

        /// <summary>
        /// Return the current MotionVR Factors
        /// </summary>
        /// <returns></returns>
        public static MotionVR_Factors GetCurrentFactors()
        {
            if (instance == null)
            {
                return null;
            }

            return instance.motionVR_Factors;
        }

        /// <summary>
        /// return the current logical modifiers
        /// </summary>
        public static LogicalModifiers GetModifiers()
        {
            if (instance == null)
            {
                return LogicalModifiers.Zero;
            }

            if (instance._currentLogicalModifiers == null)
            {
                return LogicalModifiers.Zero;
            }

            return instance._currentLogicalModifiers;
        }

        /// <summary>
        /// Return the logical modifier from the Imput System (Keyboard or Gamepad)
        /// </summary>
        public static LogicalModifiers GetModifiersFromInput()
        {
            float up = (Input.GetKey(KeyCode.KeypadPlus) || Input.GetKey(KeyCode.JoystickButton5)) ? 1 : 0;
            float down = (Input.GetKey(KeyCode.KeypadMinus) || Input.GetKey(KeyCode.JoystickButton4)) ? 1 : 0;

            return new LogicalModifiers(Input.GetAxis("Vertical"), Input.GetAxis("Horizontal"), up - down);
        }

        /// <summary>
        /// return the current modifiers multiplied by the factors
        /// </summary>
        public static LogicalModifiers GetFactorizedLogicalModifier()
        {
            // Check if the component is active
            if (instance == null)
            {
                return LogicalModifiers.Zero;
            }

            // Return the factorized Logical Modifiers
            return MotionVR_Utility.ApplyFactorsToLogicalModifiers(GetModifiers(), instance.motionVR_Factors);
        }

        /// <summary>
        /// Call the platform System Start
        /// </summary>
        public static void Activate()
        {
            if (instance != null && (!instance.isActive && instance.activated))
            {
                instance.StartCurrentPlatform();
            }
        }

        /// <summary>
        /// Set the logical modifiers without Factors and send it to the platform
        /// </summary>
        public static void SetLogicalModifier(LogicalModifiers logicalModifiers)
        {
            if (instance != null && IsCurrentSystemValid())
            {
                // Wanted Logical Modifers
                instance._wantedLogicalModifiers = logicalModifiers;

                // The resulting logical modifiers
                LogicalModifiers appliedLogicalModifiers = MotionVR_Utility.GetLogicalModifiersMixed(
                    GetCurrentSystem().isPlatformInitialized && !GetCurrentSystem().isPlatformInitializing,
                    instance.isInEmergencyStop,
                    instance.isOverrided,
                    instance.FlexibleMode.isFlexibleModeEnable,
                    instance.isManuallyControlled,
                    instance._currentLogicalModifiers,
                    instance._overridedLogicalModifiers,
                    ref instance._wantedLogicalModifiers,
                    instance.FlexibleMode.applyFactorsOnFlexibleModeOnly,
                    instance.FlexibleMode.allowFlexibleModeMixAnteroPosterior,
                    instance.FlexibleMode.percentageFlexibleModeMixAnteroPosterior,
                    instance.FlexibleMode.allowFlexibleModeMixMedioLateral,
                    instance.FlexibleMode.percentageFlexibleModeMixMedioLateral
                );

                // if we have a returned value, then send this value to the platform driver
                if (appliedLogicalModifiers != null)
                {
                    GetCurrentSystem().SendModifierToPlatform(appliedLogicalModifiers);
                    instance._currentLogicalModifiers = appliedLogicalModifiers;
                }
            }
        }

        /// <summary>
        /// Starts the current platform
        /// </summary>
        void StartCurrentPlatform()
        {
            // Return if no platform is selected
            if (!IsCurrentSystemValid())
            {
                Debug.LogError("<color=#FF7A00><b>[MotionVR]</b></color> Can't start the platform : Current platform set to None.");
                return;
            }

            // Start the platform
            StartCoroutine(GetCurrentSystem().StartPlatform());
        }

        #endregion

        #region API Command

        internal static void SetToParkPosition()
        {
            if (instance != null)
            {
                instance.StartCoroutine(instance._GoToParkPosition());
            }
        }

        internal static void SetToRegularPosition()
        {
            if (instance != null)
            {
                instance.StartCoroutine(instance._GoToRegularPosition());
            }
        }

        internal static void SetToCenteredPosition()
        {
            if (instance != null)
            {
                instance.StartCoroutine(instance._GoToCenteredPosition());
            }
        }

        IEnumerator _GoToParkPosition()
        {
            LogicalModifiers origin = isOverrided ? _overridedLogicalModifiers : _currentLogicalModifiers;
            if (origin == null)
            {
                origin = LogicalModifiers.Zero;
            }

            LogicalModifiers destination = new LogicalModifiers(0, 0, -1);

            // then lerp to ParkPosition
            isOverrided = true;
            isCentered = false;
            float time = 0;
            while (time < 3)
            {
                _overridedLogicalModifiers = LogicalModifiers.Lerp(origin, destination, time / 3);
                yield return new WaitForEndOfFrame();
                time += Time.deltaTime;
            }
            _overridedLogicalModifiers = destination;
            yield return new WaitForEndOfFrame();
            isParked = true;
        }

        IEnumerator _GoToCenteredPosition()
        {
            LogicalModifiers origin = isOverrided ? _overridedLogicalModifiers : _currentLogicalModifiers;
            if (origin == null)
            {
                origin = LogicalModifiers.Zero;
            }

            LogicalModifiers destination = LogicalModifiers.Center;

            // then lerp to CenteredPosition
            isOverrided = true;
            isParked = false;
            float time = 0;
            while (time < 3)
            {
                _overridedLogicalModifiers = LogicalModifiers.Lerp(origin, destination, time / 3);
                yield return new WaitForEndOfFrame();
                time += Time.deltaTime;
            }
            _overridedLogicalModifiers = destination;
            yield return new WaitForEndOfFrame();
            isCentered = true;
        }

        IEnumerator _GoToRegularPosition()
        {
            // set modifiers back to user side (joystick)
            LogicalModifiers origin = isOverrided ? _overridedLogicalModifiers : _currentLogicalModifiers;
            if (origin == null)
            {
                origin = LogicalModifiers.Zero;
            }

            this.isOverrided = true;
            isParked = false;
            isCentered = false;

            LogicalModifiers destination = _wantedLogicalModifiers;
            if (destination == null)
            {
                destination = LogicalModifiers.Zero;
            }

            float time = 0;
            while (time < 3)
            {
                _overridedLogicalModifiers = LogicalModifiers.Lerp(origin, destination, time / 3);
                yield return new WaitForEndOfFrame();
                time += Time.deltaTime;
            }

            _overridedLogicalModifiers = destination;
            yield return new WaitForEndOfFrame();
            isOverrided = false;
        }

        #endregion
    }
}
