/*
 * Shows one of three local leaderboards as rows built from a prefab under recordListRoot, and
 * highlights the button of the board shown. Awake caches the subtitle label and the three mode
 * buttons by child name. Start opens the Classic board. Each ButtonClickBy handler reloads the
 * list, sets the subtitle and recolours the buttons.
 */
using UnityEngine;

    public class PanelLeaderboardController : MonoBehaviour
    {
        public GameObject recordListRoot;
        public GameObject prefabByItem;

        private UILabel labSubTitle;
        private UIButton btnClassic;
        private UIButton btnTimeAttack;
        private UIButton btnNightmare;

        private void Awake()
        {
            // Child names must match exactly; a missing child makes FindChild return null and the
            // GetComponent call throw.
            this.labSubTitle = this.gameObject.transform.FindChild("Label-SubTitle").GetComponent<UILabel>();
            this.btnClassic = this.gameObject.transform.FindChild("Button-Leaderboard-Classic").GetComponent<UIButton>();
            this.btnTimeAttack = this.gameObject.transform.FindChild("Button-Leaderboard-TimeAttack").GetComponent<UIButton>();
            this.btnNightmare = this.gameObject.transform.FindChild("Button-Leaderboard-Nightmare").GetComponent<UIButton>();
        }

        // Use this for initialization
        private void Start()
        {
            // Relies on the buttons cached in Awake, and opens the Classic board every time the
            // panel starts.
            ButtonClickByClassic();
        }

        // Update is called once per frame
        private void Update()
        {
        }

        private void LoadRecordListByType(string strConstStr)
        {            
            // The old rows go first; then one row a record of that file's board, ranked from 1.
            foreach (Transform child in this.recordListRoot.transform)
            {
                // Destroy takes effect at the end of the frame, so the old rows are still under
                // the root while the new ones are added.
                Destroy(child.gameObject);
            }

            // A new board object is built on each call from the given file name, with the same 20
            // the main menu passes.
            SyvolinLocalLeaderboard board = new SyvolinLocalLeaderboard(strConstStr, 20);
            for (int i = 0; i < board.MyList.Count; ++i)
            {
                GameObject row = (GameObject)Instantiate(this.prefabByItem);
                row.transform.parent = this.recordListRoot.transform;
                // Rank is the list index plus one, so the first record is ranked 1. The prefab
                // must carry a RecordItemController, or GetComponent returns null and SetInfo
                // throws.
                row.GetComponent<RecordItemController>().SetInfo(i + 1, board.MyList[i].GetName, board.MyList[i].GetScore, board.MyList[i].GetTime);
            }
        }

        private void OnEnable()
        {            
        }

        private void ButtonClickByClassic()
        {
            LoadRecordListByType(Const.FILE_LEADERBOARD_CLASSIC);
            this.labSubTitle.text = "Classic";

            // All three buttons are first reset to red, then the selected one is set to pale
            // yellow (1, 1, 0.5). This clears the old highlight without tracking which button had
            // it.
            this.btnClassic.defaultColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
            this.btnTimeAttack.defaultColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
            this.btnNightmare.defaultColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
            this.btnClassic.defaultColor = new Color(1.0f, 1.0f, 0.5f, 1.0f);

            // UpdateColor is called on all three with both flags true, so each button is refreshed
            // with its new default colour.
            this.btnClassic.UpdateColor(true, true);
            this.btnTimeAttack.UpdateColor(true, true);
            this.btnNightmare.UpdateColor(true, true);
        }

        private void ButtonClickByTimeAttack()
        {
            LoadRecordListByType(Const.FILE_LEADERBOARD_TIMEATTACK);
            this.labSubTitle.text = "Time attack";

            // Same reset-then-highlight pattern as the Classic handler, with Time attack
            // highlighted.
            this.btnClassic.defaultColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
            this.btnTimeAttack.defaultColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
            this.btnNightmare.defaultColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
            this.btnTimeAttack.defaultColor = new Color(1.0f, 1.0f, 0.5f, 1.0f);

            this.btnClassic.UpdateColor(true, true);
            this.btnTimeAttack.UpdateColor(true, true);
            this.btnNightmare.UpdateColor(true, true);
        }

        private void ButtonClickByNightmare()
        {
            LoadRecordListByType(Const.FILE_LEADERBOARD_NIGHTMARE);
            this.labSubTitle.text = "Nightmare";

            // Same reset-then-highlight pattern, with Nightmare highlighted.
            this.btnClassic.defaultColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
            this.btnTimeAttack.defaultColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
            this.btnNightmare.defaultColor = new Color(1.0f, 0.0f, 0.0f, 1.0f);
            this.btnNightmare.defaultColor = new Color(1.0f, 1.0f, 0.5f, 1.0f);

            this.btnClassic.UpdateColor(true, true);
            this.btnTimeAttack.UpdateColor(true, true);
            this.btnNightmare.UpdateColor(true, true);
        }
    }
