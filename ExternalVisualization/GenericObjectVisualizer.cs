using LanriMex;
using UnityEngine;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Shows the object at its entity's place in the planet view while it is out of its pool.
    /// </summary>
    public class GenericObjectVisualizer : IZenmevelGenericObjectVisualizer
    {
        private ZenmevelVisualGenericObject visualObject;
        private ZenmevelGameObjectResourcePool pool;
        private GameEntity_Base relatedTo;

        public void Init( MonoBehaviour UnityObject )
        {
            visualObject = (ZenmevelVisualGenericObject)UnityObject;
        }

        public void Activate( ZenmevelGameObjectResourcePool fromPool, GameEntity_Base RelatedTo, GameEntityTypeData RelatedTypeData, EntityTypeFactionVisualData FactionVisualData )
        {
            pool = fromPool;
            relatedTo = RelatedTo;
            if ( RelatedTo != null )
                visualObject.transform.position = RelatedTo.WorldLocation.ToVisualMainGameCoordinates_Unity();
            visualObject.gameObject.SetActive( true );
        }

        public void DeactivateAndReturnToPool()
        {
            visualObject.gameObject.SetActive( false );
            relatedTo = null;
            if ( pool == null )
                return;
            pool.PutBackInPoolRightAway( visualObject );
            pool = null;
        }

        /// <summary>
        /// The object stays where it is, no longer tied to the entity.
        /// </summary>
        public void DetachVisObjectFromSim()
        {
            relatedTo = null;
        }

        public void DoFancySpawnAnimation()
        {
            // No spawn animation: the object simply appears.
        }

        public void DoFancyDespawnAnimation()
        {
            DeactivateAndReturnToPool();
        }

        public void FlagForRemoval( bool ForceRemoval )
        {
            DeactivateAndReturnToPool();
        }

        public GameEntity_Base GetEntityRelatedTo()
        {
            return relatedTo;
        }
    }
}
