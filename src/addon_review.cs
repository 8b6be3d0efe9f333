using UnityEngine;

/// <summary>
/// 일정 시간을 주기로 리뷰를 요청
/// </summary>
public class addon_review : MonoBehaviour
{
	/// <summary>
	/// 시간 간격
	/// </summary>
	public float time_term = 900;

	/// <summary>
	/// 반복 횟수
	/// </summary>
	public int num_max = 3;

	/// <summary>
	/// 시간 잰다
	/// </summary>
	private float time_left;

	/// <summary>
	/// 띄운 횟수
	/// </summary>
	private int num;

	/// <summary>
	/// 읽기까지 완료 됨
	/// </summary>
	private bool isloaded;

	/// <summary>
	/// The count persists across launches but the timer starts full each launch. The first prompt
	/// is possible only after time_term seconds (900 = 15 minutes) of loaded play.
	/// </summary>
	private void Awake ()
	{
		time_left = time_term;
		num = PlayerPrefs.GetInt ("addon_review_num");
		isloaded = true;
		Refresher.Initiate.AddListener (Refresh_init);
	}

	private void OnDestroy ()
	{
		Refresher.Initiate.RemoveListener (Refresh_init);
	}

	private void Refresh_init ()
	{
		if (player.ins.setting.reviewed == true) {
			// A reviewed player is treated as having used every prompt.
			num = num_max;
		}
	}

	private void OnApplicationQuit ()
	{
		if (!isloaded) {
			return;
		}
		PlayerPrefs.SetInt ("addon_review_num", num);
		PlayerPrefs.Save ();
	}
	
	private void OnApplicationPause ()
	{
		if (!isloaded) {
			return;
		}
		PlayerPrefs.SetInt ("addon_review_num", num);
		PlayerPrefs.Save ();
	}

	private void Update ()
	{
		if (!player.isLoaded) {
			return;
		}

		//이미 리뷰를 했으면 처리 중지
		if (player.ins.setting.reviewed == true) {
			return;
		}

		//첫 시작 유예시간
		if (time_left > 0) {
			time_left -= Time.deltaTime;
		}
	}

	/// <summary>
	/// 리뷰 창 띄우셈
	/// </summary>
	public void Show ()
	{
		//시작딜레이가 끝나지 않았으면 중지
		if (time_left > 0) {
			return;
		}
		//횟수 제한 있으면 중지
		if (num >= num_max) {
			return;
		}

		//이미 리뷰를 했으면 처리 중지
		if (player.ins.setting.reviewed == true) {
			return;
		}
		// Prompts are at least time_term apart and at most num_max in total, because num is saved
		// on pause and quit.
		time_left = time_term;
		++num;
		ui.ins.warning.Add ("warning_reviewApp", "sure", "later", delegate {
			player.ins.setting.Set_Reviewed ();
		});
	}
}
