using UnityEngine;

/// <summary>
/// The joystick in the interactive modes; ARObjUICtrl only turns it on and off.
/// </summary>
public class JoystackCc : MonoBehaviour
{
}
