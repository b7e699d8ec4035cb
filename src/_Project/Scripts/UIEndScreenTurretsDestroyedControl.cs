/*
 * Counts the turrets-destroyed label up to a target. startTextUpdateForNumber sets the target, and
 * Update moves the count toward it each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEndScreenTurretsDestroyedControl : MonoBehaviour {

    Text _myText;
    bool _startUpdating;

    float _countNumber;
    float _finalNumber;

    void Awake()
    {
        _myText = GetComponent<Text>();
    }

    public void startTextUpdateForNumber(int number)
    {
        _finalNumber = number;
        _startUpdating = true;
    }

    void Update()
    {
        if (_startUpdating)
        {
            // The rate is 1.2 times the target per second, so any target is reached in about 0.83
            // seconds; for example, a target of 10 climbs by 12 per second. The count is not
            // reset, so a later call continues from the last value.
            _countNumber += _finalNumber * 1.2f * Time.deltaTime;

            if (_countNumber >= _finalNumber)
            {
                _countNumber = _finalNumber;
                _startUpdating = false;
            }

            _myText.text = "TURRETS DESTROYED: " + _countNumber.ToString("F0");
        }
    }
}
