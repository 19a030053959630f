/*
 * Holds a fixed catalogue of licensed features, each identified by a feature set number and a
 * feature ID. GetAllFeaturesList builds a new list on every call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.QLM
{
    [System.Serializable]
    public class QLMFeatures
    {
        #region Static Functions
        static public List<QLMFeature> GetAllFeaturesList()
        {
            List<QLMFeature> list = new List<QLMFeature>();

            // Within each set the IDs are powers of two, so several features of one set can be
            // combined in a single bit mask.
            list.Add(new QLMFeature(0, 1, "Starter"));
            list.Add(new QLMFeature(0, 2, "Advanced"));
            list.Add(new QLMFeature(0, 4, "Elite"));

            list.Add(new QLMFeature(1, 1, "Balance"));
            list.Add(new QLMFeature(1, 2, "Physio"));

            // Sets 1 and 2 reuse names; only the set and ID tell them apart.
            list.Add(new QLMFeature(2, 1, "Balance"));
            list.Add(new QLMFeature(2, 2, "Physio"));
            list.Add(new QLMFeature(2, 4, "Prilato"));

            list.Add(new QLMFeature(3, 1, "PsychoVR"));
            list.Add(new QLMFeature(3, 2, "StaticVR"));
            list.Add(new QLMFeature(3, 4, "MotionVR"));
            list.Add(new QLMFeature(3, 8, "CinetoVR"));
            list.Add(new QLMFeature(3, 16, "AVD"));
            list.Add(new QLMFeature(3, 32, "VOR"));

            return list;
        }
        #endregion

        [System.Serializable]
        public class QLMFeature
        {
            public int featureSet;
            public int featureID;

            public string name;

            /// <summary>
            /// Example: set 3 with ID 8 gives "FeatureID_3_8".
            /// </summary>
            public string ID { get { return "FeatureID_" + featureSet + "_" + featureID; } }

            /// <summary>
            /// groupID is stored as featureSet.
            /// </summary>
            public QLMFeature(int groupID, int featureID, string name)
            {
                this.featureSet = groupID;
                this.featureID = featureID;
                this.name = name;
            }


        }
        
        
    }
}
