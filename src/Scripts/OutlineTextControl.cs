/*
 * Draws an outline around a UI text by cloning it four times in the outline colour, moving each
 * clone diagonally by outlineWidth and drawing the original above them. Start builds the clones.
 * LateUpdate copies text changes to them and repositions them. The enable, disable and destroy
 * callbacks pass the same state on to the clones.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class OutlineTextControl : MonoBehaviour {

    public bool destroySkillDurationControl;
    public Color outlineColor = Color.black;
    public float outlineWidth = 2.0f;
   
    /// <summary>
    /// createOutlineText fills both lists together, so index i in one matches index i in the other.
    /// Both stay null until Start runs.
    /// </summary>
    List<Text> _myOutlineTexts = null;
    List<RectTransform> _myOutlineTranforms = null;

    Text _myText;
    RectTransform _myTransform;
    string _lastText;

	// Use this for initialization
	void Start () {

        _myText = GetComponent<Text>();
        _myTransform = GetComponent<RectTransform>();

        _myOutlineTexts = new List<Text>();
        _myOutlineTranforms = new List<RectTransform>();

        _lastText = _myText.text;

        createOutlineText();
        createOutlineText();
        createOutlineText();
        GameObject obj = createOutlineText();

        // The clones are added as the last children of the parent, so moving the original just
        // after the fourth clone makes it draw on top of them.
        int myIndex = obj.transform.GetSiblingIndex();
        transform.SetSiblingIndex(myIndex+1);

        updatePositions();
	}

    GameObject createOutlineText()
    {
        GameObject g = ObjectsInstantiator.LoadObject(gameObject, transform.position, transform.rotation);

        // Removes this component from the clone so the clones do not build outlines of their own.
        Destroy(g.GetComponent<OutlineTextControl>());
        if (destroySkillDurationControl)
        {
            Destroy(g.GetComponent<UISkillDurationControl>());
        }
        g.transform.SetParent(transform.parent);
        g.transform.localScale = transform.localScale;
        g.transform.localPosition = transform.localPosition;
        RectTransform myTransform = g.GetComponent<RectTransform>();
        myTransform.anchoredPosition = _myTransform.anchoredPosition;
        myTransform.anchoredPosition3D = _myTransform.anchoredPosition3D;
        myTransform.offsetMin = _myTransform.offsetMin;
        myTransform.offsetMax = _myTransform.offsetMax;
        myTransform.anchorMin = _myTransform.anchorMin;
        myTransform.anchorMax = _myTransform.anchorMax;
        Text newText = g.GetComponent<Text>();
        newText.text = _myText.text;
        newText.color = outlineColor;

        _myOutlineTexts.Add(newText);
        _myOutlineTranforms.Add(myTransform);

        return g;
    }

    void updatePositions()
    {
        // Expects exactly the four clones made in Start. With width 2 and the original at (10, 5),
        // they go to (12, 7), (12, 3), (8, 7) and (8, 3).
        for (int i = 0; i < 4; i++)
        {
            if (_myOutlineTranforms[i] != null)
            {
                switch (i)
                {
                    case 0: _myOutlineTranforms[i].anchoredPosition = new Vector2(_myTransform.anchoredPosition.x + outlineWidth, _myTransform.anchoredPosition.y + outlineWidth); break;
                    case 1: _myOutlineTranforms[i].anchoredPosition = new Vector2(_myTransform.anchoredPosition.x + outlineWidth, _myTransform.anchoredPosition.y - outlineWidth); break;
                    case 2: _myOutlineTranforms[i].anchoredPosition = new Vector2(_myTransform.anchoredPosition.x - outlineWidth, _myTransform.anchoredPosition.y + outlineWidth); break;
                    case 3: _myOutlineTranforms[i].anchoredPosition = new Vector2(_myTransform.anchoredPosition.x - outlineWidth, _myTransform.anchoredPosition.y - outlineWidth); break;
                }
            }
        }
    }

    void LateUpdate()
    {
        if (_lastText != _myText.text)
        {
            _lastText = _myText.text;
            foreach (Text t in _myOutlineTexts)
            {
                if (t != null)
                {
                    t.text = _lastText;
                }
            }
        }
        // hasChanged is not cleared here, so once it is set, positions are recomputed every frame
        // until other code resets it.
        if (_myTransform.hasChanged)
        {
            updatePositions();
        }
    }

    void OnDisable()
    {
        // The clones are siblings, not children, so they have to be hidden along with the
        // original.
        if (_myOutlineTexts == null || _myOutlineTexts.Count == 0)
        {
            return;
        }
        foreach (Text t in _myOutlineTexts)
        {
            if (t != null)
            {
                t.gameObject.SetActive(false);
            }
        }
    }
    
    void OnEnable()
    {
        // OnEnable runs before Start on first activation, when the lists are still null, so it
        // returns early then.
        if (_myOutlineTexts == null || _myOutlineTexts.Count == 0)
        {
            return;
        }
        foreach (Text t in _myOutlineTexts)
        {
            if (t != null)
            {
                t.gameObject.SetActive(true);
            }
        }
    }

    void OnDestroy()
    {
        if (_myOutlineTexts == null || _myOutlineTexts.Count == 0)
        {
            return;
        }
        foreach (Text t in _myOutlineTexts)
        {
            if (t != null)
            {
                // The clones are siblings, so they must be destroyed here or they would outlive
                // the original.
                Destroy(t.gameObject);
            }
        }
        _myOutlineTexts = null;
    }
}
