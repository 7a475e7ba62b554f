/*
 * Renders objectToRender from the main camera into a corner of the screen. It reads those pixels
 * into a texture and makes background-coloured pixels transparent. The result is written as a PNG
 * named after the object, in the folder above Application.dataPath. The camera is switched to
 * orthographic and left changed afterwards.
 */
using System.Collections;
using System.IO;
using UnityEngine;

public class ObjectToBillboard : MonoBehaviour {

    public GameObject objectToRender;
    public int imageWidth = 128;
    public int imageHeight = 128;


    // Use this for initialization
    void Start () {
		if(objectToRender)
        {
            StartCoroutine(ConvertToImage());
        }
	}

    IEnumerator ConvertToImage()
    {
        string fileName;

        var cam = Camera.main;

        cam.orthographic = true;

        float rw = imageWidth;
        // The viewport rect is a fraction of the screen. With a 128 pixel image on a 1280 pixel
        // screen, rw is 0.1.
        rw /= Screen.width;

        float rh = imageHeight;
        rh /= Screen.height;

        cam.rect = new Rect(0, 0, rw, rh);

        Bounds bb = objectToRender.GetComponent<Renderer>().bounds;

        cam.transform.position = bb.center;
        // The camera moves up 20·sin(pitch) and back 10·cos(pitch) from the bounds centre. At a
        // 30° pitch that is +10 in y and −8.66 in z.
        cam.transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y + 20.0f * Mathf.Sin(cam.transform.rotation.eulerAngles.x * Mathf.PI / 180f), cam.transform.position.z - 10 * Mathf.Cos(cam.transform.rotation.eulerAngles.x * Mathf.PI / 180f));

        cam.nearClipPlane = 0.1f;

        cam.farClipPlane = -cam.transform.position.z + 10 + bb.max.z;

        // The camera covers the larger half-extent plus 1%. Bounds 4 wide and 2 tall give a size
        // of 2.02.
        cam.orthographicSize = 1.01f * Mathf.Max((bb.max.y - bb.min.y) / 2, (bb.max.x - bb.min.x) / 2); 

        // Waits one frame so the camera renders with the new settings before the pixels are read.
        yield return null;

        Texture2D tex = new Texture2D(imageWidth, imageHeight, TextureFormat.ARGB32, false);
        tex.ReadPixels(new Rect(0, 0, imageWidth, imageHeight), 0, 0);
        tex.Apply();

        var bCol = cam.backgroundColor;
        
        Color alpha = bCol;
        alpha.a = 0;
        for(int i = 0; i < imageHeight; i++)
        {
            for (int j = 0; j < imageWidth; j++)
            {
                // Only the red channel is compared with the camera's background colour.
                if(tex.GetPixel(j,i).r == bCol.r)
                {
                    tex.SetPixel(j, i, alpha);
                }
            }
        }

        tex.Apply();

        byte[] bytes = tex.EncodeToPNG();
        Destroy(tex);

        fileName = objectToRender.name + ".png";
        File.WriteAllBytes(Application.dataPath + "/../" + fileName, bytes);
    }
}
