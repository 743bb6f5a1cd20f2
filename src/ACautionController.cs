/*
 * Unity component that only holds a serialized root GameObject reference for subclasses.
 */
using UnityEngine;
using TMPro;

public class ACautionController : MonoBehaviour
{
    [SerializeField]
    protected GameObject root;
}
