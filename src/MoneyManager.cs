using UnityEngine;

/// <summary>
/// The player's money, saved with ES2 under "Money" (the key CloudDataManager restores). UseMoney
/// pays only when the money covers the amount; GetMoney adds.
/// </summary>
public class MoneyManager : MonoBehaviour
{
    private const string MONEY = "Money";

    public static int Money
    {
        get
        {
            if (ES2.Exists(MONEY))
                return ES2.Load<int>(MONEY);
            else
                return 0;
        }
    }

    /// <summary>
    /// Returns false and keeps the money when it is short of the amount.
    /// </summary>
    public static bool UseMoney(int amount)
    {
        int money = Money;
        if (money < amount)
        {
            Debug.Log("Not enough money: " + money + " < " + amount);
            return false;
        }

        ES2.Save(money - amount, MONEY);
        // MoneySpent adds what it is given to its saved total.
        EasySaveManager.MoneySpent = amount;
        return true;
    }

    public static void GetMoney(int amount)
    {
        ES2.Save(Money + amount, MONEY);
    }
}
