/*
 * A Unity component for a point that pulls objects within a radius, exposing its radius, force and
 * kill distance and turning a distance into a force through GetEffectForceForOffset.
 */
using UnityEngine;

namespace Boids
{
    public class AttractionPoint : MonoBehaviour
    {
        [SerializeField] protected float affectArea;
        [SerializeField] private float attractionForce;
        [SerializeField] protected float killDistance = -1;
        [SerializeField] private FieldType type;

        private Transform cachedTransform;

        public Transform CachedTransform => cachedTransform;

        private void Awake()
        {
            cachedTransform = transform;
        }

        private void OnDrawGizmosSelected()
        {
            // Awake has not run when the editor draws gizmos outside play mode, so the transform
            // is cached here.
            if (cachedTransform == null)
            {
                cachedTransform = transform;
            }

            Gizmos.color = Color.black;
            Gizmos.DrawWireSphere(CachedTransform.position, affectArea);
        }

        public float AffectArea => affectArea;

        public float AttractionForce => attractionForce;

        public float KillDistance => killDistance;

        public float GetEffectForceForOffset(float offset)
        {
            switch (type)
            {
                case FieldType.Linear:
                    // Force falls linearly from full at offset 0 to zero at the edge; with
                    // affectArea 10, force 5 and offset 4 this gives 3.
                    return (1 - offset / affectArea) * attractionForce;
                case FieldType.Constant:
                // Any unlisted enum value also gets the constant force.
                default:
                    return attractionForce;
            }
        }

        public enum FieldType
        {
            Linear,
            Constant
        }
    }
}
