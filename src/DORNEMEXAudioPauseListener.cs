/*
 * Declares a MonoBehaviour component with no members, so attaching it adds no behavior.
 */
using UnityEngine;
using UnityEngine.Audio;

public class DORNEMEXAudioPauseListener : MonoBehaviour
{
}
