/*
 * Sets up a stage-select button from saved progress: cleared stages use the second sprite and font
 * colour, and the lock shows until the previous stage is cleared. Tapping closes the stage popup
 * and opens the step popup for the stage group.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class StageSelectButton : MonoBehaviour
{
  public Sprite[] sprButton;
  public GameObject LockMode;
  public int nCheckStage = 1;
  public int nPrevCheckStage = 1;
  public string strTitle = string.Empty;

  private Color[] colFnt = new Color[] { new Color(0, 1f, 0.98f), new Color(1f, 0.73f, 0f) };

  void Start()
  {
    Init();
  }

  public void Init()
  {
    int prevState = nPrevCheckStage > 10 ? AppData.GetStageState(nPrevCheckStage) : AppData.GetStageState(1);
    // When nPrevCheckStage is below 2 there is no previous stage to check, so the button counts as
    // unlocked.
    int prevClear = nPrevCheckStage - 1 >= 1 ? AppData.GetStageState(nPrevCheckStage) : 2;
    int state = AppData.GetStageState(nCheckStage);

    var img = this.gameObject.GetComponentsInChildren<Image>()[1];
    var txt = img.gameObject.GetComponentsInChildren<Text>();
    txt[0].color = state < 2 ? colFnt[0] : colFnt[1];
    txt[1].color = state < 2 ? colFnt[0] : colFnt[1];
    
    img.overrideSprite = state < 2 ? sprButton[0] : sprButton[1];
    img.GetComponent<RectTransform>().sizeDelta = img.overrideSprite.textureRect.size;
    LockMode.SetActive(prevClear == 2 ? false : true);
  }

  public void OnBtnStageStep()
  {
    // Integer division truncates toward zero, so nCheckStage 1 and 10 both give stage 1, and 20
    // gives stage 2.
    int _stage = (nCheckStage - 9) / 10 + 1;

    StagePopup.instance.Close();
    StageStepPopup.instance.strTitle = string.Format("{0:00}. {1}", _stage
      , LocalizedDiscription.GetDiscript(string.Format("disc_Stage_Step_Title_{0}", _stage)));
    StageStepPopup.instance.nStage = _stage;
    StageStepPopup.instance.Show();
  }
}
