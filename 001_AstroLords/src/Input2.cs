using UnityEngine;

/// <summary>
/// Turns a UILabel into a simple text editor. A click starts editing and appends a '|' caret
/// character to the label text. Update then handles Return to finish, arrow keys to move the caret,
/// and Backspace or typed text to edit. The caret lives inside the text, and _pos is its index in
/// the text without the caret. Each edit changes the text around the caret, then MoveCarat strips
/// the caret and reinserts it at the new position.
/// </summary>
public class Input2 : MonoBehaviour
{
    private const char CaratChar = '|';
    private UILabel _label;
    
    private bool _inputInProcess;
    
    private int _pos;

    void Awake()
    {
        _label = GetComponent<UILabel>();
    }

    void OnClick()
    {
        if (_inputInProcess)
        {
            return;
        }
        StartInput();
    }
    
    void Update()
    {
        if (!_inputInProcess) return;

        if (AstroInput.GetKeyUp(KeyCode.Return))
        {
            FinishInput();
        }
        else if (AstroInput.GetKeyUp(KeyCode.LeftArrow))
        {
            MoveCarat(-1);
        }
        else if (AstroInput.GetKeyUp(KeyCode.RightArrow))
        {
            MoveCarat(1);
        }
        else if (AstroInput.GetKeyUp(KeyCode.UpArrow))
        {
            MoveCaratVertically(-1);
        }
        else if (AstroInput.GetKeyUp(KeyCode.DownArrow))
        {
            MoveCaratVertically(1);
        }
        else if (AstroInput.GetKeyUp(KeyCode.Backspace))
        {
            RemoveSymbol();
        }
        else
        {
            // The raw backspace character is skipped here because the Backspace key branch handles
            // deletion.
            if (AstroInput.inputString == "\b")
            {
                return;
            }
            if (!string.IsNullOrEmpty(AstroInput.inputString))
            {
                AddSymbols(_pos, AstroInput.inputString);
            }
        }
    }
    
    private void StartInput()
    {
        _inputInProcess = true;
        // The caret starts at the end of the existing text.
        _pos = _label.text.Length;
        _label.text += CaratChar;
    }
    
    public void FinishInput()
    {
        // -1 marks that no caret is present; because this method is public, it tolerates a missing
        // label.
        _pos = -1;
        _inputInProcess = false;
        if (_label == null)
        {
            return;
        }
        _label.text = RemoveCarat();
    }

    private string RemoveCarat()
    {
        if (_label == null)
        {
            return string.Empty;
        }
        return _label.text.Replace(CaratChar.ToString(), string.Empty);
    }

    private string AddCarat(int pos)
    {
        if (pos == _label.text.Length)
        {
            return _label.text + CaratChar;
        }
        return _label.text.Insert(pos, CaratChar.ToString());
    }

    private void MoveCarat(int shift)
    {
        _label.text = RemoveCarat();
        int newPos;
        newPos = _pos + shift;
        // The position is clamped to the text length: a left move at 0 stays at 0, and a right
        // move at the end stays at the end.
        newPos = Mathf.Clamp(newPos, 0, _label.text.Length);
        _pos = newPos;
        _label.text = AddCarat(newPos);
    }

    private void MoveCaratVertically(int lines)
    {
        if (lines == 0) return;
        var text = RemoveCarat();
        var curPos = _pos;
        int columnNum = 0;
        // Walks back to the previous newline, or to the text start, counting columns. At the start
        // one extra is added because curPos rests on index 0 instead of before it. For example, in
        // "ab\ncd" with _pos 1, columnNum becomes 2 and curPos 0.
        while (curPos >= text.Length || text[curPos] != '\n')
        {
            if (curPos == 0)
            {
                columnNum++;
                break;
            }
            curPos--;
            columnNum++;
        }
        var step = lines > 0 ? 1 : -1;
        var linesCounter = 0;
        var totalOffset = 0;
        while (true)
        {
            // Walks toward the target line until the required number of newlines is passed, or
            // until it steps past either end of the text.
            curPos += step;
            if (curPos < 0 || curPos >= text.Length)
            {
                break;
            }
            totalOffset += step;
            if (text[curPos] != '\n') continue;
            linesCounter++;
            if (linesCounter == Mathf.Abs(lines))
            {
                break;
            }
        }
        
        // Adding the column to the newline index gives the same column on the target line.
        // Continuing the example, moving down stops at the newline at 2, and 2 + 2 = 4, which puts
        // the caret before 'd'.
        curPos += columnNum;
        MoveCarat(curPos - _pos);
    }
    
    private void RemoveSymbol()
    {
        if (_pos == 0) return;
        // The character before the caret is deleted, at the same index with or without the caret,
        // because the caret sits at _pos.
        _label.text = _label.text.Remove(_pos - 1, 1);
        MoveCarat(-1);
    }

    private void AddSymbols(int pos, string inputString)
    {
        if (pos == _label.text.Length)
        {
            _label.text += inputString;
        }
        else
        {
            // Inserting at _pos in text that still holds the caret places the typed text just
            // before the '|'; MoveCarat then moves the caret past it.
            _label.text = _label.text.Insert(_pos, inputString);
        }
        MoveCarat(inputString.Length);
    }
}
