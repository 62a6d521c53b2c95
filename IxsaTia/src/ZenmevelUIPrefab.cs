using System;
using UnityEngine;

namespace IxsaTia
{
	/// <summary>
	/// Need to include these in the ContentGroup manifest, like this:
	/// 
	/// Item inner="False" name="Content/Universal/UI.unity3d" />
	/// 
	/// You will also need to reference the prefab like so:
	/// 
	/// <NewLabel name="label" area="0,70,40,90" show="false" parent="window" text="label here" color="main" img="GridWindow/GridWindowLabelBox" x_offset="0"  />
	/// 
	/// ... where "NewLabel" is the internalName here of the prefab.
	/// 
	/// 
	/// If you have an unusual prefab (i.e. a giant button), make sure you flag it as unusual, otherwise its parent
	/// may auto-stretch it in ways you don't want
	/// </summary>
	public class ZenmevelUIPrefab : ZenmevelDynamicTableRow
    {
		/// <summary>
        /// ... where NewLabel is the name of the unity3d bundle. It will load automatically
		/// it expects there to be a sub object in the prefab named "Prefab/Label", are referenced by ZenmevelLabel
		/// </summary>
		public ZenmevelAssetBundlePath UIPrefabFilename = new ZenmevelAssetBundlePath();
        /// <summary>
        /// You will need to also specify a child prefab name if you want additional UI elements inside this parent object (i.e. button
        /// auto-create of labels, which is built into ZenmevelButton and referenced by HasChildPrefab)
        /// </summary>
		public ZenmevelAssetBundlePath UIChildPrefabFilename = new ZenmevelAssetBundlePath();
        /// <summary>
        /// This will be null if IsValid is false
        /// </summary>
		public UnityEngine.GameObject PrefabObject;
        /// <summary>
        /// This will be null if either IsValid is false, or HasChildPrefab is false
        /// </summary>
		public ZenmevelUI_Element PrefabChild;
        /// <summary>
        /// Indicates if there is both a parent prefab and a child prefab (i.e. for buttons)
        /// </summary>
		public Boolean HasChildPrefab = false;
        /// <summary>
        /// Indicates if this UI Prefab is Unusual will ensure it doesn't stretch to edges (i.e. buttons)
        /// </summary>
		public Boolean IsUnusualPrefab = false;
		public ZenmevelUIPrefab()
        { }
	}
}
