/*
 * Shows the account's current commander: it copies the account's commander index into the
 * inherited index, then refreshes the lock state and the UI on enable and on every account change.
 */
using UnityEngine;
using WelbeVel;
public class CurrentCommanderUI : CommanderBase
{
    protected void OnEnable()
    {
        Account account = Account.Instance;
        account.OnChanged += OnAccountChanged;
        OnAccountChanged();
    }

    protected void OnDisable()
    {
        Account account = Account.Instance;
        account.OnChanged -= OnAccountChanged;
    }

    protected void OnAccountChanged()
    {
        index = Account.Instance.CurrentCommandorIndex;

        //Check for hidden/unlocked
        if (CommanderData.Locked)
        {
            // A locked commander counts as unlocked only when the account owns that index; an
            // unlocked one always does.
            UnLocked(Account.Instance.ContainsCommandor(index), CommanderData);
        }
        else
        {
            UnLocked(true, CommanderData);
        }

        SetCommanderUI(CommanderData);
    }
}
