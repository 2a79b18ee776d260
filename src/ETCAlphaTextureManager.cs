/*
 * Turns on the ETC_ON shader keyword for all shaders when this object wakes.
 */
using UnityEngine;

public class ETCAlphaTextureManager : MonoBehaviour
{
  private void Awake()
  {
    Shader.EnableKeyword("ETC_ON");
  }
}
