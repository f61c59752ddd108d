using UnityEngine;

/// <summary>
/// Математические утилиты
/// </summary>
public class MathUtil {

    public static long Max(long value, long maxValue) {
        return value > maxValue ? value : maxValue;
    }

    public static long Min(long value, long minValue) {
        return value < minValue ? value : minValue;
    }

    /// <summary>
    /// Возвращает -1 или 1 в зависимости от знака value
    /// </summary>
    /// <param name="value">значение</param>
    public static int sign(double value) {
        // Zero counts as positive.
        return value >= 0 ? 1 : -1;
    }

    /// <summary>
    /// Возвращает случайноое число в заданном интервале
    /// </summary>
    public static int random(int min, int max) {
        // The int Random.Range excludes max, so +1 makes max inclusive; max equal to int.MaxValue
        // overflows.
        return Random.Range(min, max + 1);
    }

    /// <summary>
    /// Возвращает случайноое число в заданном интервале
    /// </summary>
    public static long random(long min, long max)
    {
        // This goes through the float overload, which includes max, so max + 1 can also come out.
        return (long)Random.Range(min, max + 1);
    }

    /// <summary>
    /// Возвращает 1 или -1 с вероятностью 50% (аналогично результату Eunum(-1,1))
    /// Необходимо для исключения погрешности округления при конвертации Eunum->float->int
    /// </summary>
    public static int randomSign {
        get {
            // Range(0, 2) gives 0 or 1; 0 maps to -1 and 1 maps to 1, so the odds are even.
            return Random.Range(0, 2) == 0 ? -1 : 1;
        }
    }

    /// <summary>
    /// Округляет значение откладывая 2 разряда после точки. Если задано countDegrees, то округляет до него
    /// </summary>
    /// <param name="rndValue">округляемое значение</param>
    /// <param name="countDegrees">точность округления</param>
    /// <returns></returns>
    public static float round(float rndValue, int countDegrees = 2) {
        // A count of 1 or less rounds to one decimal; example: 3.14159 with 2 gives 3.14.
        countDegrees = countDegrees <= 1 ? 10 : (int)Mathf.Pow(10, countDegrees);
        return Mathf.Round(rndValue * countDegrees) / countDegrees;
    }

    public static int randomWithProbabilityTable(int min, int max, int[] probabilityTable) {
        int sum = 0;
        // The table must cover indices min..max; the entries below min stay zero.
        int[] cumutativeSums = new int[max + 1];
        for (int i = min; i <= max; i++) {
            sum += probabilityTable[i];
            cumutativeSums[i] += sum;
        }

        // Range is exclusive of sum, so rand is always below the last cumulative sum.
        int rand = Random.Range(0, sum);
        for (int i = min; i <= max; i++) {
            if (rand < cumutativeSums[i])
                return i;
        }
        return 0;
    }

    /// <summary>
    /// Возвращает случайное число в заданном интервале
    /// Только два знака после запятой
    /// </summary>
    public static float random(float min, float max) {

        // Float Range includes its upper end, so results can reach max + 0.01 and are not rounded
        // to two decimals.
        return Random.Range(min * 100f, max * 100f + 1) / 100;
    }

    /// <summary>
    /// Возвращает true или false c вероятностью 50%
    /// </summary>
    /// <returns></returns>
    public static bool randomBool() {
        return Random.value >= 0.5;
    }

    /// <summary>
    /// Корректирует угол в интервал [0, 360]
    /// </summary>
    /// <param name="angle">Корректируемый угол</param>
    /// <returns></returns>
    public static float clampAngle(float angle) {
        for (; angle < 0f; angle += 360f)
            ;

        // The result lies in [0, 360), so 360 becomes 0.
        for (; angle >= 360f; angle -= 360f)
            ;

        return angle;
    }

}
