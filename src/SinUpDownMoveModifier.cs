/*
 * Moves the parent transform's y along origY + amplitudeY * sin(argument), where argument grows by
 * speedY per second once SetUp has captured the center.
 */
using UnityEngine;

public class SinUpDownMoveModifier : BaseMovementModifier
{
    [SerializeField]
    private float amplitudeY = 1f;
    [SerializeField]
    private float speedY = 1f;

    Transform mTransform;
    float origY;

    Vector3 tmpVector;
    float argument;
    bool setUp;

    // Update is called once per frame
    void Update()
    {
        if (!setUp) return;
        
        // argument grows without limit. With speedY 1, one full cycle takes 2π, about 6.28 s.
        argument += Time.deltaTime * speedY;

        tmpVector = mTransform.position;
        tmpVector.y = origY + amplitudeY * Mathf.Sin(argument);
        mTransform.position = tmpVector;
    }

    public override void SetUp()
    {
        // The parent is moved, and origY is re-captured on each SetUp.
        mTransform = transform.parent;
        origY = mTransform.position.y;

        argument = startArgument;

        stopped = false;
        setUp = true;
    }
}
