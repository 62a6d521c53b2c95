/*
 * Callback for processing one Unity GameObject, with a ref flag the callee can set to report
 * changes.
 */
using UnityEngine;

namespace IxsaTia {
	public delegate void GameObjectProcessor( GameObject GO, ref bool HasMadeChanges );
}
