namespace Engine
{
    /// <summary>
    /// The coins each minion produces, by minion index: minion 0 makes 10 and each next one 10%
    /// more. Rarity upgrades overwrite the entries.
    /// </summary>
    public static class GameMath
    {
        private static readonly double[]
            minionsProduceList = BuildMinionsProduceList();

        private static double[] BuildMinionsProduceList()
        {
            double[] list = new double[505];
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = 10 * System.Math.Pow(1.1, i);
            }
            return list;
        }

        public static double GetCoinsAmountMinionProduce(int index)
        {
            return minionsProduceList[index];
        }

        public static void SetValueIntoMinionsProduceList(int index, double value)
        {
            minionsProduceList[index] = value;
        }
    }
}
