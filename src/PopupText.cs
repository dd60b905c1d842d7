using UnityEngine;

public class PopupText : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Appends characters one at a time. Once the first line passes width 29 it breaks the line,
    /// and that width then caps the second line.
    /// </summary>
    public void AddText(string text)
    {
        // -1 marks that no line break has happened yet.
        float popupMaxX = -1;

        TextMesh tm = GetComponent<TextMesh>();
        //一文字ずつ表示する
        for (int i = 0; i < text.Length; i++)
        {
            //一文字追加
            tm.text += text[i];

            //もし文なら
            if (popupMaxX != -1)
            {
                //もし枠えたなら
                if (GetComponent<Renderer>().bounds.size.x > popupMaxX)
                {
                    // Substring(0, i + 1) keeps the text up to, but not including, character i
                    // (the line break counts as one more), and then adds an ellipsis.
                    tm.text = tm.text.Substring(0, i + 1) + "…";
                    break;
                }
            }
            //もし単語なら
            else
            {
                //もし枠超えたら
                if (GetComponent<Renderer>().bounds.size.x > 29)
                {
                    tm.text += "\n";
                    popupMaxX = GetComponent<Renderer>().bounds.size.x;
                }
            }
        }
    }

}
