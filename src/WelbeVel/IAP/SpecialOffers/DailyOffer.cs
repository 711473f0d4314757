/*
 * Schedules a rotating daily offer. For the current weekday it picks one configured DailyOfferInfo
 * that still has an unpurchased product, waits out that offer's delay, then runs a countdown
 * during which IsSpecialOffer is true and GetProduct returns the chosen product. Per-offer
 * progress lives in offersData, a list parallel to Offers, saved to player prefs as XML under keys
 * built from the runtime type name and id. Initialize must run first, because Load ends in
 * InitializeSpecialOffer, which calls state.SetState. CountDown and WaitADay lead back to
 * FindNextSuitableDaily, and WaitForDelay leads to ResetDailyTime; listeners hear of each change
 * through CallNewOfferEvent.
 */
using System;
using System.Collections.Generic;
using DateTime = System.DateTime;
using TimeSpan = System.TimeSpan;

namespace WelbeVel.IAP.SpecialOffers
{
	public class DailyOffer : SpecialOfferBase
	{
		#region Fields

		/// <summary>
		/// Product returned by GetProduct whenever no offer is counting down or the running offer
		/// has no chosen product.
		/// </summary>
		[WelbeVel.IAP.UI.IAPProductsName]
		public string DefaultProduct;

		/// <summary>
		/// Index into Offers that WaitForDelay polls; it is only valid while that state runs.
		/// </summary>
		protected int nextProductIndex;

		/// <summary>
		/// Weekday recorded on entering WaitADay; the state ends when the clock reports a different
		/// day.
		/// </summary>
		protected DayOfWeek dailyAvailableWeek;

		[NonSerialized]
		protected bool dataLoaded;

#pragma warning disable 0414
		/// <summary>
		/// The Begin_ and Update_ methods below, named after each State value, hold the per-state
		/// logic.
		/// </summary>
		protected StateMachine<State> state;
#pragma warning restore 0414

		public List<DailyOfferInfo> Offers = new List<DailyOfferInfo>();

		/// <summary>
		/// Parallel to Offers: entry i holds the saved progress of Offers[i], so both lists must
		/// keep the same order.
		/// </summary>
		protected List<DailyOfferData> offersData = new List<DailyOfferData>();

		/// <summary>
		/// Index of the offer that is counting down, or -1 when none is; it is saved and restored
		/// by Save and Load.
		/// </summary>
		protected int currentProductIndex = -1;

		protected enum State
		{
			None = 0,
			FindNextSuitableDaily,
			WaitForDelay,
			ResetDailyTime,
			CountDown,
			WaitADay,
		}
		#endregion

		/// <summary>
		/// True only while the CountDown state runs, so waiting and idle states report no offer;
		/// the setter ignores assignments.
		/// </summary>
		public override bool IsSpecialOffer
		{
			get
			{
				return state.currentState == State.CountDown;
			}

			protected set { }
		}

		#region Methods

		public override void Initialize()
		{
			// Created before Load, because Load reaches InitializeSpecialOffer, which switches
			// states.
			state = new StateMachine<State>(this);

			if(!dataLoaded)
				Load();
		}

		public override void Update()
		{
			if(state != null)
				state.Update();
		}
		/// <summary>
		/// Initialize offer from save data
		/// </summary>
		protected virtual void InitializeSpecialOffer()
		{
			var now = DateTime.Now;

			// With no offers configured, no state is set and GetProduct falls back to
			// DefaultProduct.
			if(Offers == null || Offers.Count == 0)
			{
				currentProductIndex = -1;
				return;
			}
			if(currentProductIndex < 0 || currentProductIndex >= Offers.Count)
			{
				state.SetState(State.FindNextSuitableDaily);
			}
			else
			{
				var dailyOfferInfo = Offers[currentProductIndex];
				var data = offersData[currentProductIndex];

				// A saved countdown that has already passed (for example after the app was closed)
				// sends control to choosing a new offer instead of resuming.
				if(data.CountDownTime - now.Ticks <= 0)
				{
					state.SetState(State.FindNextSuitableDaily);
				}
				else
				{
					state.SetState(State.CountDown);
				}
			}
		}

		/// <summary>
		/// Set time for offer
		/// </summary>
		/// <param name="index"></param>
		protected virtual void SetOfferTime(int index)
		{
			var dailyOfferInfo = Offers[index];
			var data = offersData[index];
			var now = DateTime.Now;

			// Custom timing: the countdown runs for CountDownTime from now, and the next start is
			// pushed past the countdown plus the delay. At 10:00 with a 2 h countdown and a 1 h
			// delay, the offer ends at 12:00 and the next may start at 13:00.
			if(dailyOfferInfo.CustomTime)
			{
				data.CountDownTime = now.Add(dailyOfferInfo.CountDownTime.GetTimeSpan()).Ticks;
				data.NextOfferDelay = now.Add(dailyOfferInfo.NextOfferDelay.GetTimeSpan() + dailyOfferInfo.CountDownTime.GetTimeSpan()).Ticks;
			}
			else
			{
				// Without custom timing, both the countdown and the next start are set to 23:59:59
				// today, so the offer lasts for the rest of the day.
				var newOfferTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59).Ticks;
				data.CountDownTime = newOfferTime;
				data.NextOfferDelay = newOfferTime;
			}
		}

		/// <summary>
		/// Set new product with order
		/// </summary>
		/// <param name="index"></param>
		protected virtual void SetNewIAPProduct(int index)
		{
			var dailyOfferInfo = Offers[index];
			var data = offersData[index];

			if(dailyOfferInfo.ProductIds.Count == 0)
				return;

			// Holds only products that exist and are unpurchased, each with its position in
			// ProductIds, because CurrentProduct stores that position.
			var availableProducts = new List<ProductOrderInfo>();

			for(int i = 0; i < dailyOfferInfo.ProductIds.Count; i++)
			{
				var productId = dailyOfferInfo.ProductIds[i];
				var product = IAPInfo.GetIAPProduct(productId);

				if(product != null && product.IsPurchased == false)
					availableProducts.Add(new ProductOrderInfo { Index = i, ProductId = productId, IAPProduct = product });
			}


			switch(dailyOfferInfo.ProductOrder)
			{
				// Step advances cyclically through the available list. If it lands on the product
				// already shown, it moves two further. With three available products and
				// CurrentIndex 0, the new index is 1.
				case ProductOrder.Step:
					{
						data.CurrentIndex = availableProducts.Count > 0 ? (data.CurrentIndex + 1) % availableProducts.Count : 0;
						var newIndex = availableProducts.Count > 0 ? availableProducts[data.CurrentIndex].Index : -1;

						if(data.CurrentProduct == newIndex)
						{
							data.CurrentIndex = (data.CurrentIndex + 2) % availableProducts.Count;
							data.CurrentProduct = availableProducts.Count > 0 ? availableProducts[data.CurrentIndex].Index : -1;
						}
						else
						{
							data.CurrentProduct = newIndex;
						}
					}
					break;
				// Random picks any available entry; it may repeat the previous product.
				case ProductOrder.Random:
					{
						data.CurrentProduct = availableProducts.Count > 0 ? availableProducts[UnityEngine.Mathf.RoundToInt(UnityEngine.Random.Range(0, availableProducts.Count))].Index : -1;
						break;
					}
				default:
					break;
			}
		}

		/// <summary>
		/// True when the configured EndDay is negative, or when the stored EndDay ticks are at or
		/// before now, which includes the unset value 0.
		/// </summary>
		protected bool CheckEndDay(int index)
		{
			var info = Offers[index];
			var data = offersData[index];
			return info.EndDay < 0 || data.EndDay <= DateTime.Now.Ticks;
		}

		#region States

		#region FindNextSuitableDaily State

		protected virtual void Begin_FindNextSuitableDaily()
		{
			var dateTimeNow = DateTime.Now;
			var hasDailyOfferingToday = false;

			// Start at the maximum value so the first eligible offer always replaces it.
			var nextDailyOfferTicks = long.MaxValue;
			var nextDailyIndex = 0;

			//we are in the last minute of the day, wait for the next one.
			if(dateTimeNow.Hour == 23 && dateTimeNow.Minute == 59)
			{
				// Non-custom offers end at 23:59:59, so one started in this minute would expire
				// almost at once.
				state.SetState(State.WaitADay);
				return;
			}

			for(var i = 0; i < Offers.Count; i++)
			{
				//This can happen if enable new daily offers after some time. (we dont have a saved data for that offer)
				if(i >= offersData.Count)
					continue;

				var info = Offers[i];
				var data = offersData[i];


				// Eligible means: scheduled for today's weekday, at least one product still
				// buyable, not complete, start day reached, and CheckEndDay passing.
				if(dateTimeNow.DayOfWeek == info.Week && !IsProductDisabled(info.ProductIds) && !data.Complete && data.StartDay <= dateTimeNow.Ticks && CheckEndDay(i))
				{
					// Delays already over clamp to 0. Because the comparison is strict, the first
					// elapsed offer in list order wins ties.
					var ticks = Math.Max(0, data.NextOfferDelay - dateTimeNow.Ticks);

					if(ticks < nextDailyOfferTicks)
					{
						hasDailyOfferingToday = true;
						nextDailyOfferTicks = ticks;
						nextDailyIndex = i;
					}
				}
			}

			if(hasDailyOfferingToday)
			{
				var info = Offers[nextDailyIndex];
				var data = offersData[nextDailyIndex];

				var temp = data.NextOfferDelay - dateTimeNow.Ticks;

				if(temp <= 0)
				{
					currentProductIndex = nextDailyIndex;
					// Starts the end-day count for offers that count days from activation;
					// SetDayCount only does this the first time.
					SetDayCount(currentProductIndex);
					state.SetState(State.ResetDailyTime);
				}
				else
				{
					// No offer is shown during the wait, so GetProduct returns DefaultProduct
					// until the delay ends.
					currentProductIndex = -1;
					nextProductIndex = nextDailyIndex;
					state.SetState(State.WaitForDelay);
				}
			}
			else
			{
				currentProductIndex = -1;
				state.SetState(State.WaitADay);
			}
		}

		#endregion

		#region WaitForDelay State


		protected virtual void Begin_WaitForDelay()
		{
			CallNewOfferEvent(this, false);
		}

		/// <summary>
		/// Polls each frame until the chosen offer's NextOfferDelay has passed.
		/// </summary>
		protected virtual void Update_WaitForDelay()
		{
			var data = offersData[nextProductIndex];
			var now = DateTime.Now;

			var temp = data.NextOfferDelay - now.Ticks;

			if(temp <= 0)
			{
				currentProductIndex = nextProductIndex;
				state.SetState(State.ResetDailyTime);
			}
		}
		#endregion

		#region ResetDailyTime
		/// <summary>
		/// The product is chosen and saved before CountDown starts, because Begin_CountDown raises
		/// the event and listeners then call GetProduct.
		/// </summary>
		protected virtual void Begin_ResetDailyTime()
		{
			SetOfferTime(currentProductIndex);
			SetNewIAPProduct(currentProductIndex);
			Save();
			state.SetState(State.CountDown);
		}
		#endregion

		#region CountDown State

		protected virtual void Begin_CountDown()
		{
			CallNewOfferEvent(this, true);
		}
		/// <summary>
		/// When the countdown passes, the next offer is chosen right away; this may be a different
		/// offer for the same day.
		/// </summary>
		protected virtual void Update_CountDown()
		{
			var data = offersData[currentProductIndex];
			var now = DateTime.Now;

			var temp = data.CountDownTime - now.Ticks;

			if(temp <= 0)
			{
				state.SetState(State.FindNextSuitableDaily);
			}
		}
		#endregion

		#region WaitADay State

		protected virtual void Begin_WaitADay()
		{
			dailyAvailableWeek = DateTime.Now.DayOfWeek;
			CallNewOfferEvent(this, false);
		}

		/// <summary>
		/// Polling the weekday rather than a time lets the wait end at the first frame after
		/// midnight.
		/// </summary>
		protected virtual void Update_WaitADay()
		{
			if(DateTime.Now.DayOfWeek != dailyAvailableWeek)
			{
				state.SetState(State.FindNextSuitableDaily);
			}
		}
		#endregion

		#endregion

		#endregion

		#region Time

		/// <summary>
		/// Returns default(DateTime) when no offer is counting down.
		/// </summary>
		public virtual DateTime GetEndTime()
		{
			if(currentProductIndex >= 0)
				return new DateTime(offersData[currentProductIndex].CountDownTime);
			return default(DateTime);
		}

		/// <summary>
		/// Remaining countdown time, clamped to zero once the end has passed.
		/// </summary>
		public virtual TimeSpan GetCountDownTime()
		{
			if(currentProductIndex < 0)
				return default(TimeSpan);

			var CountDownTime = new DateTime(offersData[currentProductIndex].CountDownTime);

			var cdt = CountDownTime.Subtract(DateTime.Now);

			if(cdt.Ticks < 0)
				return default(TimeSpan);

			return cdt;
		}

		#endregion

		public override IAP.Products.IAPProduct GetProduct()
		{
			if(IAPInfo == null)
			{
				return null;
			}
			// Loads lazily so the product can be queried before Initialize has loaded the data.
			if(!dataLoaded)
				Load();

			if(currentProductIndex >= 0 && currentProductIndex < Offers.Count)
			{
				var offerInfo = Offers[currentProductIndex];
				var data = offersData[currentProductIndex];

				// CurrentProduct is a position in ProductIds; -1 means SetNewIAPProduct never
				// chose one.
				if(data.CurrentProduct != -1)
				{
					return IAPInfo.GetIAPProduct(offerInfo.ProductIds[data.CurrentProduct]);
				}
			}
			return IAPInfo.GetIAPProduct(DefaultProduct);
		}

		#region Save and Load

		public virtual void Save()
		{
			var classTypeString = GetType().Name;

			// Keys combine the runtime type name and id, so subclasses and separate assets do not
			// overwrite each other's saves.
			SecurePlayerPrefs.SetInt(classTypeString + "_Index_" + id, currentProductIndex);
			SecurePlayerPrefs.SetString(classTypeString + "_OffersDataList_" + id, WelbeVel.Serialize.SerializeToString.XmlSerializeToString(offersData));

			ZPlayerPrefs.Save();
		}

		public virtual void DeleteSaveData()
		{
			var classTypeString = GetType().Name;

			ZPlayerPrefs.DeleteKey(classTypeString + "_Index_" + id);
			ZPlayerPrefs.DeleteKey(classTypeString + "_OffersDataList_" + id);
		}

		public virtual void Load()
		{
			var classTypeString = GetType().Name;

			currentProductIndex = SecurePlayerPrefs.GetInt(classTypeString + "_Index_" + id, -1);
			// A missing or unreadable saved list yields null, in which case fresh data is built
			// (and saved) from the current Offers.
			offersData = WelbeVel.Serialize.SerializeToString.XmlDeserializeFromString<List<DailyOfferData>>(SecurePlayerPrefs.GetString(classTypeString + "_OffersDataList_" + id, string.Empty)) ?? CreateDailyOffersData();
			dataLoaded = true;
			InitializeSpecialOffer();
		}

		protected virtual List<DailyOfferData> CreateDailyOffersData()
		{
			var temp = new List<DailyOfferData>();

			for(int i = 0; i < Offers.Count; i++)
			{
				var d = new DailyOfferData();
				var dailyOfferInfo = Offers[i];
				// Offers that count days from activation leave EndDay at 0 here; SetDayCount fills
				// it on first use.
				if(!dailyOfferInfo.CountDaysAfterActivate)
					d.EndDay = DateTime.Now.AddDays(dailyOfferInfo.EndDay).Ticks;
				// StartDay is relative to first creation; the default of -1 days puts the start in
				// the past, so the offer is eligible immediately.
				d.StartDay = DateTime.Now.AddDays(dailyOfferInfo.StartDay).Ticks;
				temp.Add(d);
			}
			offersData = temp;
			Save();
			return temp;
		}

		protected void SetDayCount(int index)
		{
			var dailyOfferInfo = Offers[index];
			var data = offersData[index];

			if(data.EndDay == 0 && dailyOfferInfo.CountDaysAfterActivate)
				data.EndDay = DateTime.Now.AddDays(dailyOfferInfo.EndDay).Ticks;
		}
		#endregion
	}

	/// <summary>
	/// Saved per-offer progress. All times are DateTime ticks.
	/// </summary>
	[Serializable]
	public class DailyOfferData
	{
		/// <summary>
		/// Position in DailyOfferInfo.ProductIds of the product on offer, or -1 for none.
		/// </summary>
		public int CurrentProduct = -1;
		/// <summary>
		/// Position within the available-product list that Step order advances through.
		/// </summary>
		public int CurrentIndex;

		public long CountDownTime;
		/// <summary>
		/// Earliest tick at which this offer may start again.
		/// </summary>
		public long NextOfferDelay;

		public bool Complete;
		public long StartDay;
		public long EndDay;
	}

	/// <summary>
	/// Designer settings for one daily offer slot.
	/// </summary>
	[Serializable]
	public class DailyOfferInfo
	{
		public DayOfWeek Week;
		public bool CustomTime;
		[WelbeVel.TimeHelper.DisplayTime(true, true, true, false)]
		public WelbeVel.TimeHelper.TimeInfo CountDownTime;
		[WelbeVel.TimeHelper.DisplayTime(true, true, true, false)]
		public WelbeVel.TimeHelper.TimeInfo NextOfferDelay;
		/// <summary>
		/// StartDay and EndDay are day offsets from data creation, or from activation for EndDay
		/// when CountDaysAfterActivate is set. A negative EndDay makes CheckEndDay always pass.
		/// </summary>
		public int StartDay = -1;
		public int EndDay = -1;
		public bool CountDaysAfterActivate;
		[UnityEngine.Space(10)]
		public ProductOrder ProductOrder;
		[WelbeVel.IAP.UI.IAPProductsName]
		public List<string> ProductIds;
	}

	/// <summary>
	/// An available product paired with its position in the offer's ProductIds list.
	/// </summary>
	public class ProductOrderInfo
	{
		public int Index;
		public string ProductId;
		public IAP.Products.IAPProduct IAPProduct;
	}
}
