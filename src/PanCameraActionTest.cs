/*
 * Inspector hook: setting test makes the next Update clear it and start one PanCameraAction built
 * from x, y, zoom and gameObjectName, each passed as a string parameter; clearing test first means
 * each toggle runs once.
 */
using UnityEngine;

public class PanCameraActionTest : MonoBehaviour
{
    public float x;
    public float y;
    public float zoom;
    public string gameObjectName;

    public bool test;

    public PanCameraActionTest()
        : base()
    {
    }

    void Update()
    {
        if (test)
        {
            test = false;
            PanCameraAction action = new PanCameraAction(new PelneVexAction()
            {
                param1 = System.Convert.ToString(this.x),
                param2 = System.Convert.ToString(this.y),
                param3 = System.Convert.ToString(this.zoom),
                param4 = this.gameObjectName,
                param5 = null
            });

            action.Start();
        }
    }
}
