// Stand-ins for the VR teleport library, which needs a headset: TutorialStarter only finds and enables them.
using UnityEngine;

public class TeleportVive : MonoBehaviour { }

public class ParabolicPointer : MonoBehaviour { }
