/*
 * Keeps the scene's ambient light, sky sprite, camera background and fog in step with three public
 * colors. Update_Ambient runs every frame and also whenever Refresher.UI fires. It does nothing
 * unless cam.ins is null or in none, preview or cutscene mode. It adds up how much the sky colors
 * have changed and rebakes the cubemap through cubemapMng once that total passes diff_Sum_Max.
 */
using UnityEngine;

public class Ambient_Controller : MonoBehaviour {

	private Color color_zero = new Color (0, 0, 0, 0);

	public static Ambient_Controller ins;

	public Camera MainCam;
    public CubemapMng cubemapMng;
	public SpriteRenderer skyEnd;

	public Color color_skyEnd;
	public Color color_sky;
	public Color color_ambient;

	private Color color_skyEnd_lastframe;
	private Color color_sky_lastframe;

	/// <summary>
	/// The _lastframe copies start equal to the inspector colors, so those starting colors count as
	/// already applied and add nothing to diff_Sum.
	/// </summary>
	private void Awake() {

		if(ins == null){
			ins = this;
		}

		color_skyEnd_lastframe = color_skyEnd;
		color_sky_lastframe = color_sky;

		Refresher.UI.AddListener(Update_Ambient);
	}

	private void OnDestroy() {
		Refresher.UI.RemoveListener(Update_Ambient);
	}

	private void Update() {
		Update_Ambient();
	}

	/// <summary>
	/// Running total of absolute RGB change since the last bake. For example, a sky change from
	/// (0.2,0.4,0.6) to (0.3,0.4,0.5) adds 0.1+0+0.1 = 0.2.
	/// </summary>
	private float diff_Sum;
	public float diff_Sum_Max;

	private void Update_Ambient(){

        if(cam.ins != null && cam.ins.mode_now != cam.mode.none && cam.ins.mode_now != cam.mode.preview && cam.ins.mode_now != cam.mode.cutscene){
            return;
        }

        // The check comes before this call's changes are added, so a total that passes the limit
        // triggers the bake on the next call.
        if(diff_Sum > diff_Sum_Max){
            cubemapMng.BakeCubemap();
            diff_Sum = 0;
        }

        RenderSettings.ambientSkyColor = color_ambient;

        Color diff;

        diff = color_skyEnd_lastframe - color_skyEnd;

        // Alpha takes part in this test but not in the sum, so an alpha-only change updates the
        // sprite without adding to diff_Sum.
        if(diff != color_zero){
            diff_Sum += Mathf.Abs(diff.r) + Mathf.Abs(diff.g) + Mathf.Abs(diff.b);
            color_skyEnd_lastframe = color_skyEnd;
            skyEnd.color = color_skyEnd;
        }

        diff = color_sky_lastframe - color_sky;
        if(diff != color_zero){
            diff_Sum += Mathf.Abs(diff.r) + Mathf.Abs(diff.g) + Mathf.Abs(diff.b);
            MainCam.backgroundColor = color_sky;
            color_sky_lastframe = color_sky;
            RenderSettings.fogColor = color_sky;
        }
    }
}
