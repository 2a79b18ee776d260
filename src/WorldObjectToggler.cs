using UnityEngine;

public class WorldObjectToggler : MonoBehaviour
{
   public string objectName;
   public bool disableObject = false;
   GameObject _obj;

   private void OnEnable()
   {
      // The lookup by name runs only once, and the object found is cached for later enables.
      if(_obj == null)
         _obj = GameActionUtils.FindObjectByName(objectName);
      
      if(_obj != null)
         _obj.SetActive(!disableObject);
   }

   private void OnDisable()
   {
      if(_obj != null)
         _obj.SetActive(disableObject); // Explicitly reverts the action because OnEnabled might not be called in the next time.
   }
}
