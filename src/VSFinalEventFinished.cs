/*
 * Plays the Present state on the child ExpandingLayoutGroup animator each time the object is
 * enabled.
 */
using UnityEngine;
using DORNEMEX;

public class VSFinalEventFinished : MonoBehaviour
{
    Animator                        m_qualify_animator;


    void Awake()
    {
        m_qualify_animator = VSUtil.FindChildComponent< Animator >( gameObject, "ExpandingLayoutGroup" );
    }

    void OnEnable()
    {
        m_qualify_animator.Play( "Present" );
    }
}
