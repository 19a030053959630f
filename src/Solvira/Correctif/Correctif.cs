/*
 * Loads and saves per-side tare baselines for StaticVR from a fixed JSON file path kept apart from
 * StaticVR.settings. Inside this namespace, TickInformation means the local four-field class that
 * defines the file format. Load and Save therefore convert field by field to and from the StaticVR
 * TickInformation, which is why that type is written out in full.
 */
using System.IO;
using UnityEngine;
using LorreNix.PlatformPackage.StaticVR;

namespace Solvira.Correctif
{
    [System.Serializable]
    public class KFORCESettings{
        public TickInformation leftBaseline = new TickInformation();
        public TickInformation rightBaseline = new TickInformation();
        public KFORCESettings(){
            this.leftBaseline = new TickInformation();
            this.rightBaseline = new TickInformation();

        }
    }

    [System.Serializable]
    public class TickInformation{
        public float frontLeft;
        public float frontRight;
        public float rearLeft;
        public float rearRight;
    }
    
    public static class Tare
    {
        public static string tareFilePath = "C:/Solvira/Settings/tare.config";
        
        /// <summary>
        /// A missing file or a null parse result leaves userSettings unchanged, and any exception
        /// is logged rather than thrown. On success, both baselines become new objects stamped with
        /// the current time.
        /// </summary>
        public static void Load(StaticVR_UserSettings userSettings){
            try{
                if(File.Exists(Tare.tareFilePath)){
                    KFORCESettings KFORCE = JsonUtility.FromJson<KFORCESettings>(File.ReadAllText(Tare.tareFilePath));
                    if(KFORCE != null){
                        userSettings.leftBaseline = new LorreNix.PlatformPackage.StaticVR.TickInformation(KFORCE.leftBaseline.frontLeft, KFORCE.leftBaseline.frontRight, KFORCE.leftBaseline.rearLeft, KFORCE.leftBaseline.rearRight);
                        userSettings.rightBaseline = new LorreNix.PlatformPackage.StaticVR.TickInformation(KFORCE.rightBaseline.frontLeft, KFORCE.rightBaseline.frontRight, KFORCE.rightBaseline.rearLeft, KFORCE.rightBaseline.rearRight);
                    }else{
                        Debug.LogError("Invalid settings file "+File.ReadAllText(Tare.tareFilePath));
                    }
                }else{
                    Debug.LogError("Invalid file " + Tare.tareFilePath);
                }
            }catch(System.Exception e){
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Reads the baseline fields directly rather than through the null-guarding properties, so
        /// both must be non-null. File write errors propagate to the caller.
        /// </summary>
        public static void Save(StaticVR_UserSettings userSettings){
            KFORCESettings KFORCE = new KFORCESettings{
                leftBaseline = new TickInformation{ frontLeft = userSettings.leftBaseline.value_FrontLeft, frontRight = userSettings.leftBaseline.value_FrontRight, rearLeft = userSettings.leftBaseline.value_RearLeft, rearRight = userSettings.leftBaseline.value_RearRight },
                rightBaseline = new TickInformation{ frontLeft =  userSettings.rightBaseline.value_FrontLeft, frontRight = userSettings.rightBaseline.value_FrontRight, rearLeft = userSettings.rightBaseline.value_RearLeft, rearRight = userSettings.rightBaseline.value_RearRight }
            };
            File.WriteAllText(Tare.tareFilePath, JsonUtility.ToJson(KFORCE));
        }
    }
}
