using System.Collections.Generic;
using System.Linq;

public static class Randomness {

    static System.Random random = new System.Random();

    /// <summary>
    /// The same pairs in a random order.
    /// </summary>
    public static Dictionary<string, string> ShuffleStringsDictionary(Dictionary<string, string> dictionary) {
        return dictionary.OrderBy(pair => random.Next()).ToDictionary(pair => pair.Key, pair => pair.Value);
    }
}
