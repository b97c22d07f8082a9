/*
 * StartGame runs on either of IsServerCheck's last two callbacks: it loads AppData and shows the
 * login popup while bTutorial is set; otherwise it loads pet data and opens "loading" with "roby"
 * queued next.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleSceneCtrl : MonoBehaviour
{
	void Start ()
	{
		ServerlessManager.Instance.IsServerCheck ( () => { }, StartGame, StartGame );
	}

	void StartGame ()
	{
		AppData.Load ();

		if ( AppData.bTutorial ) {
			LoginPopup.instance.Show ();
			return;
		}

		GameObject.Find ( "PetDB" ).GetComponent<PetDB> ().Load_Bin ();
		AppData.LoadLastedTime ();
		AppData.ePrevMainMode = AppData.MAIN_MODE.Main_Tittle;
		AppData.strNextScene = "roby";
		SceneManager.LoadSceneAsync ( "loading" );
	}

	public void NextScene ()
	{
		SceneManager.LoadSceneAsync ( "tutorial" );
	}

	public void AfterSocial_AndroidOrIOS ()
	{
		NextScene ();
	}
}
