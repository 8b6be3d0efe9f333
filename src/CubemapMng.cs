/*
 * Renders the target camera's view into the cubemap whenever BakeCubemap is called.
 */
using UnityEngine;

public class CubemapMng : MonoBehaviour {

	public Camera targetCamera;
	public Cubemap cubemap;

	public void BakeCubemap(){
		targetCamera.RenderToCubemap(cubemap);
	}
}
