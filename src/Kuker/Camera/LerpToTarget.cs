/*
 * Moves this object toward the target's position plus an offset each frame, in the editor too. It
 * snaps onto that point at start and stops moving once it is within stopMoveAt of it.
 */
using Com.GarteTro.Kuker.Player;
using UnityEngine;
using UnityEngine.Serialization;

namespace Com.GarteTro.Kuker.Camera
{
    [ExecuteInEditMode]
    public class LerpToTarget : MonoBehaviour
    {
        [SerializeField]
        protected Transform target;
        [SerializeField]
        protected Vector3 positionOffset;

        protected Vector3 targetPos;
        protected float actualDistance;


        [SerializeField]
        protected float distanceMax = 15;

        [SerializeField, Range(0, 1)]
        protected float speed = 1;
        protected float minimalLerp = 0.02f;
        protected float stopMoveAt = 0.02f;

        void Start()
        {
            targetPos = target.position + positionOffset;
            transform.position = targetPos;
        }

        void Update()
        {
            targetPos = target.position + positionOffset;

            actualDistance = Vector3.Distance(targetPos, transform.position);
            if (actualDistance <= stopMoveAt)
            {
                return;
            }
            // The blend factor grows with distance: 7.5 units away with speed 1 and distanceMax 15
            // gives 7.5*1/15+0.02 = 0.52, and from about 14.7 units the factor reaches 1, where
            // Lerp clamps and the object jumps straight onto the target.
            transform.position = Vector3.Lerp(transform.position, targetPos,
                Vector3.Distance(targetPos, transform.position) * speed / distanceMax + minimalLerp);
        }
    }
}
