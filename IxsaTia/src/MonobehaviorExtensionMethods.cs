using UnityEngine;

namespace IxsaTia
{
    public static class MonobehaviorExtensionMethods
    {
        // ReSharper disable once CheckNamespace
        /// <summary>
        /// The GetComponentFromParent extension works similarly to Unity's GetComponentInParent, except theses give more customizability.
        /// 
        /// </summary>
        public static T GetComponentFromParentOrChildren<T>(this MonoBehaviour Behave, bool TraverseParents, bool TraverseChildren)
        {
            // Both Unity lookups include the object itself, so the children search returns the
            // object's own component first.
            T returnValue = default(T);
            if (TraverseChildren)
            {
                returnValue = Behave.GetComponentInChildren<T>();
                if (returnValue != null)
                    return returnValue;
            }

            if (TraverseParents)
            {
                returnValue = Behave.GetComponentInParent<T>();
                if (returnValue != null)
                    return returnValue;
            }

            // With neither flag set, only the object's own components are searched.
            if ( !TraverseParents && !TraverseChildren )
                return Behave.GetComponent<T>();

            return returnValue;
        }

        // ReSharper disable once CheckNamespace
        /// <summary>
        /// The GetComponentFromParent extension works similarly to Unity's GetComponentInParent, except works with a Child Then Parent Search order
        /// 
        /// </summary>
        public static T GetComponentFromParentOrChildren<T>(this MonoBehaviour Behave)
        {
            // Behaves like both flags set: children (and self) first, then parents.
            T returnValue = Behave.GetComponentInChildren<T>();
            if (returnValue != null)
                return returnValue;


            returnValue = Behave.GetComponentInParent<T>();
            if (returnValue != null)
                return returnValue;

            return returnValue;
        }
    }
}
