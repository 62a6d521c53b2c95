/*
 * Handler for a Unity pointer event that returns MouseHandlingResult flags.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace IxsaTia {
	public delegate MouseHandlingResult MouseHandlingDelegate( PointerEventData eventData );
}
