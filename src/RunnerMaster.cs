using UnityEngine;

// The runner: Cylinder reads only where it stands.
public class RunnerMaster : MonoBehaviour {
}
