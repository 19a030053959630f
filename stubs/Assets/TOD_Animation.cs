// Stands in for the Time of Day sky asset: TOD_Animation, the component whose wind speed moves the clouds.
using UnityEngine;

public class TOD_Animation : MonoBehaviour
{
    public float WindSpeed;
}
