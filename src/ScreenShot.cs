/*
 * Saves one numbered PNG into a folder each time takeShot is set, with a fixed capture frame rate
 * applied at Start.
 */
using UnityEngine;
using System.IO;

public class ScreenShot : MonoBehaviour {
	public bool takeShot;
	
	public string folder = "Screenshots";
	
	public int frameRate = 25;
	public int sizeMultiplier = 1;
	
	int shotNumber;
	
	void Start() {
		Time.captureFramerate = frameRate;
		if(!Directory.Exists(folder)){
			Directory.CreateDirectory(folder);
		}
	}
	
	void Update() {
		if(!takeShot) return;
		
		shotNumber++;
		
		// D02 pads the number to two digits, so shot 3 becomes screenshot_03.png.
		string name = string.Format("{0}/screenshot_{1:D02}.png", folder, shotNumber );
		Application.CaptureScreenshot(name, sizeMultiplier);
		takeShot = false;
	}
}
