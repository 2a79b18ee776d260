/*
 * Tab holding a serialized MFSMainDialog.FriendFilter value for its dialog.
 */
using UnityEngine;

public class MFSFilterTab : MFSTab {
   [SerializeField]
   public MFSMainDialog.FriendFilter Filter;
}
