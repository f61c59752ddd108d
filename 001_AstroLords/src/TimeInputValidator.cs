using UnityEngine;

public class TimeInputValidator : MonoBehaviour
{

    public UIInput input;

    public int minNumValue;
    public int maxNumValue;


    //Инициализация и проверка
    void Start()
    {
        if (input == null)
        {
            input = gameObject.GetComponent<UIInput>();
            if (null == input)
            {
                Debug.LogError(string.Format("TimeInputValidator: UIInput Component missing on GameObject [{0}]", gameObject.name));
                return;
            }
        }


        // Validates and formats the initial text once at start, so a preset value like "7" shows
        // as "07".
        OnSubmit(input.text);

    }

    //Проверка введенных символов и их количества в input
    public void OnSubmit(string text)
    {

        // Any non-digit rejects the submit, and CheckChars has already stripped those characters
        // from the input.
        if (!CheckChars(text))
        {
            return;
        }


        else
        {
            int textValue = 0;

            if (int.TryParse(text, out textValue))
            {
                //Проверка на допустимый диапазон значений
                textValue = CheckRange(textValue);
                input.text = ChekFormat(textValue);
                return;
            }
        }

    }

    //Проверка каждого нового набранного текста.
    public void OnInputChanged()
    {
        string text = input.text;
        // Called on every edit; only strips non-digits and never clamps or pads.
        CheckChars(text);
    }

    //Проверка набранных символов на то что все они являются числами.
    private bool CheckChars(string text)
    {
        string validatedString = string.Empty;
        bool check = true;
        foreach (char c in text)
        {
            if (!char.IsDigit(c))
            {
                check = false;
            }
            else
            {
                validatedString += c.ToString();
            }
        }
        // The input always gets the digits-only text, even when the method returns false.
        input.text = validatedString;
        return check;
    }


    //Проверка диапазона введенных чисел (не больше и не меньше max и min)
    private int CheckRange(int textValue)
    {
        int tmpVal = textValue;
        if (tmpVal > maxNumValue)
            tmpVal = maxNumValue;
        if (tmpVal < minNumValue)
            tmpVal = minNumValue;

        return tmpVal;
    }

    //Форматирование значения: числа меньше 10 дополняются ведущим символом "0"
    private string ChekFormat(int textValue)
    {
        // Pads to two digits: 5 gives "05", and 12 stays "12".
        if (textValue < 10)
            return "0" + textValue.ToString();

        else return textValue.ToString();
    }


}
