using UnityEngine;

public class ShowUnicode : MonoBehaviour {

	UIInput input;
    public UILabel UnicodeLable;

	// Use this for initialization
	void Start () {
		input = GetComponent<UIInput>();
	}
	
	// Update is called once per frame
	void Update () {
		
		UnicodeLable.text = string.Empty;
		if (input.value.Length > 0)
		{
			string line = input.value;
			
			foreach (char c in line)
				UnicodeLable.text += string.Format("{0:X4} ",(int)c);
		}
        else
            UnicodeLable.text = "Please Enter";
	}
}
