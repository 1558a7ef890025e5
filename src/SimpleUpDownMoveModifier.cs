/*
 * Bobs the parent transform linearly between origY - amplitudeY and origY + amplitudeY around the
 * y it had at SetUp; nothing moves before SetUp.
 */
using UnityEngine;

public class SimpleUpDownMoveModifier : BaseMovementModifier
{
    [SerializeField]
    private float amplitudeY = 1f;
    [SerializeField]
    private float speedY = 1f;

    Transform mTransform;
    float origY;

    Vector3 tmpVector;
    float argument;
    bool yDirection;
    bool setUp;

    // Update is called once per frame
    void Update()
    {
        if (!setUp) return;

        // argument runs from 0 to 1 and back, reversing at each end. With speedY 1, a full
        // up-and-down cycle takes 2 s.
        if (yDirection)
            argument += Time.deltaTime * speedY;
        else
            argument -= Time.deltaTime * speedY;

        if (argument >= 1f)
        {
            argument = 1f;
            yDirection = !yDirection;
        }
        else if (argument <= 0f)
        {
            argument = 0f;
            yDirection = !yDirection;
        }

        tmpVector = mTransform.position;
        // Lerp maps argument 0 to -amplitudeY and 1 to +amplitudeY; 0.25 with amplitude 2 gives
        // -1.
        tmpVector.y = origY + Mathf.Lerp(-amplitudeY, amplitudeY, argument);
        mTransform.position = tmpVector;
    }

    public override void SetUp()
    {
        // Moves the parent, not this object. origY is captured here, so calling SetUp again
        // re-centers the motion.
        mTransform = transform.parent;
        origY = mTransform.position.y;

        // startArgument comes from the base class; yDirection keeps its previous value.
        argument = startArgument;

        stopped = false;
        setUp = true;
    }
}
