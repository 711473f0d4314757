using UnityEngine;

namespace WelbeVel.Garage
{
    /// <summary>
    /// The garage's ship selector. It starts on the ship the account flies, and an unlocked ship
    /// that becomes current is taken as the account's ship (Account.CurrentShipIndex is its index
    /// in Database.Tanks; saving it is left to Account).
    /// </summary>
    public class GarageMenu : ItemSelect<GaragePlayer>
    {
        /// <summary>
        /// Each item shows the matching shop tank of Database.Tanks, in order, before the start
        /// item is selected.
        /// </summary>
        protected override void Start()
        {
            var shopTanks = Singleton<Database>.Instance.Tanks.FindAll(x => x.ShopItem);
            for (int i = 0; i < Items.Count && i < shopTanks.Count; i++)
            {
                Items[i].SpawnShip(shopTanks[i].ID);
            }
            base.Start();
        }

        protected override int GetStartIndex()
        {
            int shipIndex = Singleton<Account>.Instance.CurrentShipIndex;
            var tanks = Singleton<Database>.Instance.Tanks;
            if (shipIndex < 0 || shipIndex >= tanks.Count)
                return 0;

            string shipID = tanks[shipIndex].ID;
            int index = Items.FindIndex(x => x != null && x.ShipID == shipID);
            return Mathf.Max(index, 0);
        }

        protected override void ItemChanged()
        {
            GaragePlayer item = CurrentItem;
            if (item != null && item.ShipStats != null && item.ShipStats.Unlocked)
            {
                SetAccountShip(item);
            }
            base.ItemChanged();
        }

        /// <summary>
        /// The ship at index was bought: it becomes the current item and the account's ship.
        /// </summary>
        public virtual void ItemPurchased(int index)
        {
            if (index < 0 || index >= Items.Count)
                return;

            SetAccountShip(Items[index]);
            SetItem(index);
        }

        protected void SetAccountShip(GaragePlayer item)
        {
            int tankIndex = Singleton<Database>.Instance.Tanks.FindIndex(x => x.ID == item.ShipID);
            if (tankIndex != -1 && Singleton<Account>.Instance.CurrentShipIndex != tankIndex)
            {
                Singleton<Account>.Instance.CurrentShipIndex = tankIndex;
            }
        }
    }
}
