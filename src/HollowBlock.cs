/*
 * Drives the Visible, HalfVisible and Invisible triggers of child animators whose controller is
 * named HollowBlock, through overrides of the base class's OnTriggerOn and OnTriggerOff. Start
 * gathers those animators, then applies the on state when startVisible is set and the off state
 * otherwise.
 */
using UnityEngine;
using System.Collections;

public class HollowBlock : ITriggeredObject {
    public bool startVisible;
    public bool halfVisible = true;
    private ArrayList aAnimators = new ArrayList();

    protected override void OnTriggerOn() {
        SetVisible();
    }

    /// <summary>
    /// The off state is half visible when halfVisible is set, which is the default, and invisible
    /// otherwise.
    /// </summary>
    protected override void OnTriggerOff() {
        if( halfVisible ) {
            SetHalfVisible();
        } else {
            SetInvisible();
        }
    }

    void Start() {
        Animator[] animators = GetComponentsInChildren<Animator>();

        for( int i = 0; i < animators.Length; i++ ) {
            if( animators[i].runtimeAnimatorController.name == "HollowBlock" ) {
                aAnimators.Add( animators[i] );
            }
        }

        if( startVisible ) {
            OnTriggerOn();
        } else {
            OnTriggerOff();
        }
    }

    void SetInvisible() {
        for( int i = 0; i < aAnimators.Count; i++ ) {
            ( (Animator)aAnimators[i] ).SetTrigger( "Invisible" );
        }
    }
    void SetHalfVisible() {
        for( int i = 0; i < aAnimators.Count; i++ ) {
            ( (Animator)aAnimators[i] ).SetTrigger( "HalfVisible" );
        }
    }
    void SetVisible() {
        for( int i = 0; i < aAnimators.Count; i++ ) {
            ( (Animator)aAnimators[i] ).SetTrigger( "Visible" );
        }
    }
}
