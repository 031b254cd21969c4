/*
 * Declares a float-taking callback type, a no-argument callback type, and a three-method
 * interface.
 */
using UnityEngine;

public delegate void AnimationDelegate(float value);

public delegate void AnimationEndedDelegate();

public interface CardClips
{
    void SwitchingAnimation();
    void Destroy();
    void SetActive(bool value);
}
