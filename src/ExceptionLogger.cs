/*
 * An empty Unity component: attaching it to an object adds no behavior.
 */
using UnityEngine;

public class ExceptionLogger : MonoBehaviour 
{
}
