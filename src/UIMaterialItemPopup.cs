/*
 * Shows one material item's icon, name and description, then fills a scroll list with the ways
 * that item can be obtained. DrawPopup fills the header at once and starts searchRewardItemRoutine
 * only from the StoreManager callback. That coroutine collects GainData entries from crafting
 * recipes, three kinds of store, story, day-of-week, guild raid, field raid and weekly dungeons,
 * and yields a frame between most sources. Field raid and weekly data are requested from the
 * server first when they are not yet loaded. Each entry carries a title, a click action and an
 * open flag; the click actions open another UI and then call CancelButtonClicked. A loading
 * indicator is shown for the length of the search.
 */
using DCCore.Data;
using DCCore.Logic;
using PelbeLor.Library;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMaterialItemPopup : UIPopupBase
{
	/// <summary>
	/// One acquisition route, drawn as one reward cell. Every entry built here passes false for
	/// shouldShowRefreshTime and DateTime.UtcNow for refreshTime. canGonow is true for craft and
	/// store entries; for dungeon entries it is the result of the open check made while building
	/// the entry.
	/// </summary>
	public struct GainData
	{
		public string title;

		public Action onSelect;

		public bool shouldShowRefreshTime;

		public DateTime refreshTime;

		public bool canGonow;
	}

	[SerializeField]
	private Image m_imageItemIcon;

	[SerializeField]
	private Text m_textItemName;

	[SerializeField]
	private Text m_textItemNameShadow;

	[SerializeField]
	private Text m_textItemDescription;

	[SerializeField]
	private GameObject m_objectCellPrefab;

	[SerializeField]
	private ScrollRect m_scrollRect;

	/// <summary>
	/// Replaced with a new list on each search run. Entries are appended source by source, so their
	/// order is also the order of the cells on screen.
	/// </summary>
	private List<GainData> m_gainData;

	/// <summary>
	/// ItemDataDict is read with the indexer, so an id missing from the table throws
	/// KeyNotFoundException before anything is drawn. The header is filled right away, but the
	/// reward list only fills once the store check calls back.
	/// </summary>
	public void DrawPopup(int materialItemDataId)
	{
		ItemData materialItemData = TMonoSingleton<LogicDataManager>.Instance.ItemDataStorage.ItemDataDict[materialItemDataId];
		setItemIcon(CommonDCUILogic.GetItemResourcePath(materialItemData.resource));
		setItemName(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(materialItemData.name));
		setITemDescription(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(materialItemData.desc));
		// The reward search runs only inside this callback, so no cells appear until StoreManager
		// invokes it.
		TMonoSingleton<StoreManager>.Instance.CheckShouldRefreshStoreData(delegate
		{
			StartCoroutine(searchRewardItemRoutine(materialItemDataId, materialItemData));
		});
	}

	private void setItemIcon(Sprite sprite)
	{
		ExtensionMethods.EnableSprite(m_imageItemIcon, sprite, true, 1f, 1f);
	}

	private void setItemName(string name)
	{
		m_textItemName.text = name;
		// The same string goes to both text components so the shadow layer always matches the
		// visible name.
		m_textItemNameShadow.text = name;
	}

	private void setITemDescription(string description)
	{
		m_textItemDescription.text = description;
	}

	/// <summary>
	/// Fills m_gainData in a fixed order (craft, black market, friend market, guild market, story,
	/// day-of-week, guild raid, field raid, weekly), then builds one cell per entry. The indicator
	/// is turned on before the first yield and off after the last one.
	/// </summary>
	private IEnumerator searchRewardItemRoutine(int dataId, ItemData data)
	{
		UIIndicator.Display(true, true);
		m_gainData = new List<GainData>();
		yield return null;
		List<GainData> craftGainData;
		searchCraftData(dataId, out craftGainData);
		m_gainData.AddRange(craftGainData);
		yield return null;
		// Computed once here; it gates the black market, friend market and guild market sections
		// below.
		List<StoreManager.StoreIDType> storeIdList = GetStoreIdList(dataId);
		if (storeIdList.Contains(StoreManager.StoreIDType.BlackMarket))
		{
			List<GainData> blackMarketGainData;
			searchBlackMarketData(dataId, out blackMarketGainData);
			m_gainData.AddRange(blackMarketGainData);
		}
		yield return null;
		if (storeIdList.Contains(StoreManager.StoreIDType.Friend_Random))
		{
			List<GainData> friendMarketGainData;
			searchFriendMarketData(dataId, out friendMarketGainData);
			m_gainData.AddRange(friendMarketGainData);
		}
		yield return null;
		// getMyGuildStoreId reads MyGuildInfo.point, so this null check must come before that
		// call.
		if (TMonoSingleton<SocialManager>.Instance.MyGuildInfo != null)
		{
			StoreManager.StoreIDType guildStoreIdType = getMyGuildStoreId();
			if (storeIdList.Contains(guildStoreIdType))
			{
				List<GainData> guildMarketGainData;
				searchGuildMarketData(dataId, out guildMarketGainData);
				m_gainData.AddRange(guildMarketGainData);
			}
		}
		yield return null;
		List<GainData> storyDungeonGainData;
		searchStoryDungeonData(dataId, out storyDungeonGainData);
		m_gainData.AddRange(storyDungeonGainData);
		yield return null;
		// The day-of-week dungeon section is skipped when the player's level fails this check.
		if (CommonDCUILogic.CheckEnableDayOfWeekDungeon(TMonoSingleton<UserManager>.Instance.Level))
		{
			List<GainData> dayOfWeekDungeonGainData;
			searchDayOfWeekDungeonData(dataId, out dayOfWeekDungeonGainData);
			m_gainData.AddRange(dayOfWeekDungeonGainData);
			yield return null;
		}
		// Both values are required because isOpenedGuildRaidDungeon reads the chapter and stage
		// fields of MyGuildRaidInfo.
		if (TMonoSingleton<SocialManager>.Instance.MyGuildInfo != null && TMonoSingleton<SocialManager>.Instance.MyGuildRaidInfo != null)
		{
			List<GainData> guildRaidGainData;
			searchGuildRaidDungeonData(dataId, out guildRaidGainData);
			m_gainData.AddRange(guildRaidGainData);
		}
		yield return null;
		if (CommonDCUILogic.CheckEnableFieldRaid(TMonoSingleton<UserManager>.Instance.Level))
		{
			// Waits for the field raid request to finish. If the request failed, the infos can
			// still be null, and the null test below then skips this section.
			yield return StartCoroutine(checkFieldRaidDataReceived());
			if (TMonoSingleton<UserManager>.Instance.BattleFieldRaidInfos != null)
			{
				List<GainData> fieldRaidDungeonGainData;
				searchFieldRaidDungeonData(dataId, out fieldRaidDungeonGainData);
				m_gainData.AddRange(fieldRaidDungeonGainData);
			}
		}
		if (CommonDCUILogic.CheckEnableWeekDungeon(TMonoSingleton<UserManager>.Instance.Level))
		{
			// checkWeekDataReceived also finishes on a failed request, so the result is checked
			// for null again before it is used.
			yield return StartCoroutine(checkWeekDataReceived());
			if (TMonoSingleton<UserManager>.Instance.BattleWeekDataResult != null)
			{
				List<GainData> battleWeekDungeonGainData;
				searchWeekDungeonData(dataId, out battleWeekDungeonGainData);
				m_gainData.AddRange(battleWeekDungeonGainData);
			}
		}
		// Each cell is created under the scroll content, receives its entry, and is then
		// activated.
		for (int i = 0; i < m_gainData.Count; i++)
		{
			UIMaterialItemRewardCell cell = InstantiationHelper.Instantiate<UIMaterialItemRewardCell>(m_objectCellPrefab, m_scrollRect.content, false);
			cell.SetCell(m_gainData[i]);
			cell.gameObject.SetActive(true);
		}
		yield return null;
		UIIndicator.Display(false, true);
	}

	/// <summary>
	/// Scans every product and keeps the distinct store ids of products whose type_ID equals the
	/// item id. For example, three products in stores 3, 3 and 5 give the list [3, 5]. store_ID is
	/// cast directly to the enum.
	/// </summary>
	private List<StoreManager.StoreIDType> GetStoreIdList(int dataId)
	{
		List<StoreManager.StoreIDType> list = new List<StoreManager.StoreIDType>();
		Dictionary<int, ProductData> productDataDict = TMonoSingleton<LogicDataManager>.Instance.ProductDataStorage.ProductDataDict;
		foreach (ProductData value in productDataDict.Values)
		{
			if (value.type_ID == dataId)
			{
				StoreManager.StoreIDType storeIDType = (StoreManager.StoreIDType)value.store_ID;
				if (!list.Contains(storeIDType))
				{
					list.Add(storeIDType);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Adds one entry per recipe whose result_value equals the item. All such entries share one
	/// title and one action, which opens the craft UI with the item id, so two matching recipes
	/// give two identical cells.
	/// </summary>
	private void searchCraftData(int dataId, out List<GainData> gainData)
	{
		gainData = new List<GainData>();
		string title = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("craftview_title");
		Dictionary<int, CraftData> craftDataDict = TMonoSingleton<LogicDataManager>.Instance.CraftDataStorage.CraftDataDict;
		foreach (KeyValuePair<int, CraftData> recipe in craftDataDict)
		{
			if (recipe.Value.result_value == dataId)
			{
				gainData.Add(generateGainData(title, delegate
				{
					TMonoSingleton<UIManager>.Instance.Open(UIType.kCraftItem, dataId, true);
					CancelButtonClicked();
				}, false, DateTime.UtcNow, true));
			}
		}
	}

	/// <summary>
	/// Copies the arguments into a new struct. canGonow defaults to true when it is omitted.
	/// </summary>
	private GainData generateGainData(string title, Action onSelect, bool shouldShowRefreshTime, DateTime refreshTime, bool canGonow = true)
	{
		GainData result = default(GainData);
		result.title = title;
		result.onSelect = onSelect;
		result.shouldShowRefreshTime = shouldShowRefreshTime;
		result.refreshTime = refreshTime;
		result.canGonow = canGonow;
		return result;
	}

	/// <summary>
	/// Called only when some product of the item sits in the black market, and it always adds
	/// exactly one entry.
	/// </summary>
	private void searchBlackMarketData(int dataId, out List<GainData> gainData)
	{
		gainData = new List<GainData>();
		string title = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("static_materialpopupblackmarket");
		gainData.Add(generateGainData(title, delegate
		{
			StoreInfo storeInfoData = TMonoSingleton<StoreManager>.Instance.GetStoreInfoData(StoreType.kBlackMarket, StoreManager.StoreIDType.BlackMarket);
			if (storeInfoData == null)
			{
				// When StoreManager has no black market info, the shop data is requested first.
				// The UI opens in the reply callback whatever the error string is.
				TMonoSingleton<StoreManager>.Instance.RequestShopData(StoreType.kBlackMarket, delegate(string error)
				{
					TMonoSingleton<UIManager>.Instance.Open(UIType.kBlackMarket, 0, false);
				});
			}
			else
			{
				TMonoSingleton<UIManager>.Instance.Open(UIType.kBlackMarket, 0, false);
			}
			// Runs right after the open or the request is issued, so the popup is dismissed
			// without waiting for the shop reply.
			CancelButtonClicked();
		}, false, DateTime.UtcNow, true));
	}

	/// <summary>
	/// Finishes after one frame when store info already exists. Otherwise it requests shop data and
	/// yields every frame until a reply with an empty error arrives. An error reply only hides the
	/// loading indicator and does not set the flag.
	/// </summary>
	private IEnumerator checkStoreDataReceived(StoreType storeType, StoreManager.StoreIDType storeIdType)
	{
		if (TMonoSingleton<StoreManager>.Instance.GetStoreInfoData(storeType, storeIdType) == null)
		{
			bool storeDataReceived = false;
			TMonoSingleton<StoreManager>.Instance.RequestShopData(storeType, delegate(string error)
			{
				if (string.IsNullOrEmpty(error))
				{
					storeDataReceived = true;
				}
				else
				{
					UIIndicator.Display(false, true);
				}
			});
			while (!storeDataReceived)
			{
				yield return null;
			}
		}
		yield return null;
	}

	/// <summary>
	/// Adds one entry that opens the same UI type as the black market, passing 1 as the argument.
	/// </summary>
	private void searchFriendMarketData(int dataId, out List<GainData> gainData)
	{
		gainData = new List<GainData>();
		string title = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("static_materialpopupfriendmarket");
		gainData.Add(generateGainData(title, delegate
		{
			TMonoSingleton<UIManager>.Instance.Open(UIType.kBlackMarket, 1, false);
			CancelButtonClicked();
		}, false, DateTime.UtcNow, true));
	}

	/// <summary>
	/// Adds one entry that opens the same UI type as the black market, passing 2 as the argument.
	/// </summary>
	private void searchGuildMarketData(int dataId, out List<GainData> gainData)
	{
		gainData = new List<GainData>();
		string title = TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("static_materialpopupguildmarket");
		gainData.Add(generateGainData(title, delegate
		{
			TMonoSingleton<UIManager>.Instance.Open(UIType.kBlackMarket, 2, false);
			CancelButtonClicked();
		}, false, DateTime.UtcNow, true));
	}

	/// <summary>
	/// Turns the guild's points into a level, then reads that level's store_id from the guild level
	/// table. A level missing from the table makes the indexer throw.
	/// </summary>
	private StoreManager.StoreIDType getMyGuildStoreId()
	{
		int level = CommonDCUILogic.CalculateGuildLevel(TMonoSingleton<SocialManager>.Instance.MyGuildInfo.point);
		return (StoreManager.StoreIDType)TMonoSingleton<LogicDataManager>.Instance.GuildDataStorage.GuildLevelDataDict[level].store_id;
	}

	/// <summary>
	/// Walks every episode, chapter and stage and adds an entry for each place the item id appears
	/// in a stage's view_rewardList. A stage that lists the id twice therefore yields two entries.
	/// Chapter key 1001 is skipped entirely.
	/// </summary>
	private void searchStoryDungeonData(int dataId, out List<GainData> gainData)
	{
		gainData = new List<GainData>();
		Dictionary<int, BattleEpisodeData> battleEpisodeDataDict = TMonoSingleton<LogicDataManager>.Instance.BattleStoryDataStorage.BattleEpisodeDataDict;
		foreach (KeyValuePair<int, BattleEpisodeData> episodeEntry in battleEpisodeDataDict)
		{
			Dictionary<int, BattleStoryData> chapterList = episodeEntry.Value.chapterList;
			foreach (KeyValuePair<int, BattleStoryData> chapterEntry in chapterList)
			{
				if (chapterEntry.Key == 1001)
				{
					continue;
				}
				foreach (KeyValuePair<int, StageData> stageEntry in chapterEntry.Value.stageList)
				{
					for (int i = 0; i < stageEntry.Value.view_rewardList.Count; i++)
					{
						if (stageEntry.Value.view_rewardList[i] != dataId)
						{
							continue;
						}
						// The chapter key is split for the title. For example, with chapter 2105:
						// 2105 % 1000 / 100 + 1 = 2 selects "static_storydungeonlevel_2", and 2105
						// % 100 = 5 is shown before the stage key.
						string title = string.Format("{0}\n({1}) {2} - {3}", TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(episodeEntry.Value.episode_name), TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(string.Format("static_storydungeonlevel_{0}", chapterEntry.Key % 1000 / 100 + 1)), chapterEntry.Key % 100, stageEntry.Key);
						// Openness is decided here, while the list is built, not when the cell is
						// clicked.
						bool openedDungeon = TMonoSingleton<DungeonManager>.Instance.CheckAllowJoinStoryDungeon(episodeEntry.Key, chapterEntry.Key, stageEntry.Key);
						int chapter = chapterEntry.Key;
						int stage = stageEntry.Key;
						gainData.Add(generateGainData(title, delegate
						{
							if (openedDungeon)
							{
								// Using the same key 2105, the tower gets chapter id 2105 % 100 =
								// 5 and level type 2105 / 100 = 21 before the stage is selected.
								UITower tower = TMonoSingleton<UIManager>.Instance.Open(UIType.kTower, 1, false) as UITower;
								tower.SetChapterDataId(chapter % 100);
								tower.LevelTypeButtonChanged(chapter / 100);
								tower.Selected(stage);
								CancelButtonClicked();
							}
							else
							{
								TMonoSingleton<UIDescriptionText>.Instance.AddMessage(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("message_cannotjointhisdungeon"));
							}
						}, false, DateTime.UtcNow, openedDungeon));
					}
				}
			}
		}
	}

	/// <summary>
	/// Same matching rule as the story search, with one entry per occurrence of the item id in a
	/// stage's reward list. The title joins the day-of-week dungeon title with the stage name.
	/// </summary>
	private void searchDayOfWeekDungeonData(int dataId, out List<GainData> gainData)
	{
		gainData = new List<GainData>();
		Dictionary<int, BattleDayOfWeekData> battleDayOfWeekDataDict = TMonoSingleton<LogicDataManager>.Instance.BattleDayOfWeekDataStorage.BattleDayOfWeekDataDict;
		foreach (KeyValuePair<int, BattleDayOfWeekData> chapterEntry in battleDayOfWeekDataDict)
		{
			foreach (KeyValuePair<int, DayOfWeekStageData> stageEntry in chapterEntry.Value.stageList)
			{
				for (int i = 0; i < stageEntry.Value.view_rewardList.Count; i++)
				{
					if (stageEntry.Value.view_rewardList[i] != dataId)
					{
						continue;
					}
					string title = $"{TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("title_dayofweekdungeon")} [{TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(stageEntry.Value.stage_name)}]";
					bool openedDungeon = isOpenedDayOfWeekDungeon(chapterEntry.Key, chapterEntry.Value, stageEntry.Key, stageEntry.Value);
					int stage = stageEntry.Key;
					gainData.Add(generateGainData(title, delegate
					{
						if (openedDungeon)
						{
							// The view is opened and then the stage captured when the entry was
							// built is selected, before the popup is dismissed.
							UIDayOfWeekDungeonView dayOfWeekView = TMonoSingleton<UIManager>.Instance.OpenDayOfWeekView();
							dayOfWeekView.Selected(stage);
							CancelButtonClicked();
						}
						else
						{
							TMonoSingleton<UIDescriptionText>.Instance.AddMessage(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("message_cannotjointhisdungeon"));
						}
					}, false, DateTime.UtcNow, openedDungeon));
				}
			}
		}
	}

	private bool isOpenedDayOfWeekDungeon(int chapter, BattleDayOfWeekData chapterData, int stage, DayOfWeekStageData stageData)
	{
		// Filtered once so both the chapter test and the stage test below search only day-of-week
		// clears.
		List<DungeonClearInfo> clearedDungeons = TMonoSingleton<DungeonManager>.Instance.DungeonClearInfos.FindAll((DungeonClearInfo clearInfo) => clearInfo.playType == (int)PlayType.kDayOfWeek);
		// Chapter 1 is always reachable. A later chapter needs stage 10 of the chapter before it
		// cleared in the day-of-week play type, so chapter 4 needs chapter 3, stage 10.
		bool beforeChapterClear = chapter == 1 || null != clearedDungeons.Find((DungeonClearInfo info) => info.chapter == chapter - 1 && info.stage == 10u);
		// Stage 1 only needs the chapter test. A later stage needs a day-of-week clear of stage - 1
		// in the same chapter, and the chapter's open flag for today's UTC weekday must also be set.
		bool beforeStageClear = beforeChapterClear && (stage == 1 || null != clearedDungeons.Find((DungeonClearInfo info) => info.chapter == chapter && info.stage == stage - 1));
		return beforeStageClear && chapterData.open[DateTime.UtcNow.DayOfWeek];
	}

	/// <summary>
	/// One entry per occurrence of the item in any guild raid stage's reward list. Clicking an open
	/// entry opens the guild UI and switches its main view to tab 4.
	/// </summary>
	private void searchGuildRaidDungeonData(int dataId, out List<GainData> gainData)
	{
		gainData = new List<GainData>();
		Dictionary<int, BattleGuildRaidData> battleGuildRaidDataDict = TMonoSingleton<LogicDataManager>.Instance.BattleGuildRaidDataStorage.BattleGuildRaidDataDict;
		foreach (KeyValuePair<int, BattleGuildRaidData> chapterEntry in battleGuildRaidDataDict)
		{
			foreach (KeyValuePair<int, BattleGuildRaidStageData> stageEntry in chapterEntry.Value.stageList)
			{
				for (int i = 0; i < stageEntry.Value.view_rewardList.Count; i++)
				{
					if (stageEntry.Value.view_rewardList[i] != dataId)
					{
						continue;
					}
					string title = $"{TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("guildview_tab4")} [{TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(stageEntry.Value.stage_name)}]";
					bool openedDungeon = isOpenedGuildRaidDungeon(chapterEntry.Key, chapterEntry.Value, stageEntry.Key, stageEntry.Value);
					gainData.Add(generateGainData(title, delegate
					{
						if (openedDungeon)
						{
							UIGuild guild = TMonoSingleton<UIManager>.Instance.Open(UIType.kGuild, 0, false) as UIGuild;
							guild.GetMainView().Tab(4);
							CancelButtonClicked();
						}
						else
						{
							TMonoSingleton<UIDescriptionText>.Instance.AddMessage(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("message_cannotjointhisdungeon"));
						}
					}, false, DateTime.UtcNow, openedDungeon));
				}
			}
		}
	}

	/// <summary>
	/// True only for the single chapter and stage pair the guild is currently on. Requires
	/// MyGuildRaidInfo to be non-null, which the caller checks.
	/// </summary>
	private bool isOpenedGuildRaidDungeon(int chapter, BattleGuildRaidData chapterData, int stage, BattleGuildRaidStageData stageData)
	{
		GuildRaidInfo myGuildRaidInfo = TMonoSingleton<SocialManager>.Instance.MyGuildRaidInfo;
		return chapter == myGuildRaidInfo.chapter && stage == myGuildRaidInfo.stage;
	}

	/// <summary>
	/// The flag is set on both success and failure. A failure also shows an alert with the error
	/// text, so the waiting loop always ends once the callback has run.
	/// </summary>
	private IEnumerator checkFieldRaidDataReceived()
	{
		if (TMonoSingleton<UserManager>.Instance.BattleFieldRaidInfos == null)
		{
			bool received = false;
			TMonoSingleton<UserManager>.Instance.RequestBattleFieldRaidData(delegate(string error)
			{
				if (!string.IsNullOrEmpty(error))
				{
					TMonoSingleton<UIManager>.Instance.PopupController.DisplayAlertPopup($"RequestBattleFieldRaidData failed...\n({error})", false, null, null, false);
				}
				received = true;
			}, false);
			while (!received)
			{
				yield return null;
			}
		}
		yield return null;
	}

	/// <summary>
	/// Same matching rule as the other dungeon searches, titled with the field raid title and the
	/// stage name. It needs BattleFieldRaidInfos to be non-null because the open check indexes into
	/// it.
	/// </summary>
	private void searchFieldRaidDungeonData(int dataId, out List<GainData> gainData)
	{
		gainData = new List<GainData>();
		Dictionary<int, BattleFieldRaidData> battleFieldRaidDataDict = TMonoSingleton<LogicDataManager>.Instance.BattleFieldRaidDataStorage.BattleFieldRaidDataDict;
		foreach (KeyValuePair<int, BattleFieldRaidData> chapterEntry in battleFieldRaidDataDict)
		{
			foreach (KeyValuePair<int, FieldRaidStageData> stageEntry in chapterEntry.Value.stageList)
			{
				for (int i = 0; i < stageEntry.Value.view_rewardList.Count; i++)
				{
					if (stageEntry.Value.view_rewardList[i] != dataId)
					{
						continue;
					}
					string title = $"{TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("title_fieldraid")} [{TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(stageEntry.Value.stage_name)}]";
					bool openedDungeon = isOpenedFieldRaidDungeon(chapterEntry.Key, chapterEntry.Value, stageEntry.Key, stageEntry.Value);
					gainData.Add(generateGainData(title, delegate
					{
						if (openedDungeon)
						{
							// The follow-up runs as the callback of OpenAdventureGuild. It looks
							// the adventure guild UI up by type and triggers its field raid
							// button.
							TMonoSingleton<UIManager>.Instance.OpenAdventureGuild(delegate
							{
								(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kAdventureGuild) as UIAdventureGuild).OnClickMainViewFieldRaidButton();
							});
							CancelButtonClicked();
						}
						else
						{
							TMonoSingleton<UIDescriptionText>.Instance.AddMessage(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("message_cannotjointhisdungeon"));
						}
					}, false, DateTime.UtcNow, openedDungeon));
				}
			}
		}
	}

	/// <summary>
	/// Open when any raid info whose raidId equals the chapter has the current DateTime.UtcNow
	/// within the range from start (inclusive) to end (exclusive). For example, a raid ending at
	/// 12:00 is closed at exactly 12:00.
	/// </summary>
	private bool isOpenedFieldRaidDungeon(int chapter, BattleFieldRaidData chapterData, int stage, FieldRaidStageData stageData)
	{
		for (int i = 0; i < TMonoSingleton<UserManager>.Instance.BattleFieldRaidInfos.Count; i++)
		{
			if (chapter == TMonoSingleton<UserManager>.Instance.BattleFieldRaidInfos[i].raidId)
			{
				DateTime startTime = TimeUtility.GetTimeFromTimestamp(TMonoSingleton<UserManager>.Instance.BattleFieldRaidInfos[i].startTimestamp);
				DateTime endTime = TimeUtility.GetTimeFromTimestamp(TMonoSingleton<UserManager>.Instance.BattleFieldRaidInfos[i].endTimestamp);
				if (DateTime.UtcNow >= startTime && DateTime.UtcNow < endTime)
				{
					return true;
				}
			}
		}
		return false;
	}

	private bool isOpenedBattleWeekDungeon(int chapter, int stage)
	{
		BattleWeekDataResult result = TMonoSingleton<UserManager>.Instance.BattleWeekDataResult;
		// Only clears of the week play type whose index equals the current week's id count, so
		// clears from earlier weeks never open a stage.
		List<DungeonClearInfo> clearedDungeons = TMonoSingleton<DungeonManager>.Instance.DungeonClearInfos.FindAll((DungeonClearInfo clearInfo) => clearInfo.playType == (int)PlayType.kWeek && result.weekId == clearInfo.index);
		// The stage's chapter must match this week's easy chapter and be below 100, or match this
		// week's hard chapter and have a clear recorded in the current week, either in the hard
		// chapter or of stage 5 in the easy chapter.
		bool chapterOpened = (result.easyChapter == chapter) ? (chapter < 100) : (chapter == result.hardChapter && null != clearedDungeons.Find((DungeonClearInfo info) => info.chapter == result.hardChapter || (info.chapter == result.easyChapter && info.stage == 5)));
		// With no clears this week, only stage 1 of the easy chapter is open. Otherwise a stage
		// needs its chapter open and any current-week clear, in any chapter, whose stage is at
		// least stage - 1. For example, stage 4 opens once any clear at stage 3 or higher exists.
		return (clearedDungeons.Count == 0 && result.easyChapter == chapter) ? (stage == 1) : (chapterOpened && null != clearedDungeons.Find((DungeonClearInfo info) => stage - 1 <= info.stage));
	}

	/// <summary>
	/// The flag is set whatever the error string is, and no error is shown, so the caller must
	/// check BattleWeekDataResult for null itself.
	/// </summary>
	private IEnumerator checkWeekDataReceived()
	{
		if (TMonoSingleton<UserManager>.Instance.BattleWeekDataResult == null)
		{
			bool received = false;
			TMonoSingleton<UserManager>.Instance.RequestBattleWeekData(delegate(string error)
			{
				received = true;
			}, false);
			while (!received)
			{
				yield return null;
			}
		}
		yield return null;
	}

	/// <summary>
	/// Same matching rule as the other dungeon searches. Openness comes from
	/// isOpenedBattleWeekDungeon, using the chapter and stage keys.
	/// </summary>
	private void searchWeekDungeonData(int dataId, out List<GainData> gainData)
	{
		gainData = new List<GainData>();
		Dictionary<int, BattleWeekData> battleWeekDataDict = TMonoSingleton<LogicDataManager>.Instance.BattleWeekDataStorage.BattleWeekDataDict;
		foreach (KeyValuePair<int, BattleWeekData> chapterEntry in battleWeekDataDict)
		{
			foreach (KeyValuePair<int, BattleWeekStageData> stageEntry in chapterEntry.Value.stageList)
			{
				for (int i = 0; i < stageEntry.Value.view_rewardList.Count; i++)
				{
					if (stageEntry.Value.view_rewardList[i] != dataId)
					{
						continue;
					}
					string title = $"{TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("static_battleweektitle")} [{TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(stageEntry.Value.stage_name)}]";
					bool isOpen = isOpenedBattleWeekDungeon(chapterEntry.Key, stageEntry.Key);
					int chapter = chapterEntry.Key;
					int stage = stageEntry.Key;
					gainData.Add(generateGainData(title, delegate
					{
						if (isOpen)
						{
							TMonoSingleton<UIManager>.Instance.OpenAdventureGuild(delegate
							{
								(TMonoSingleton<UIManager>.Instance.GetUI(UIType.kAdventureGuild) as UIAdventureGuild).OnClickMainViewWeekDungeonButton();
								UIWeekDungeon weekDungeon = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kWeekDungeon) as UIWeekDungeon;
								// Chapters below 100 go to tab 0 and others to tab 1, the same
								// split the easy-chapter rule in isOpenedBattleWeekDungeon uses.
								weekDungeon.TabSelect((chapter < 100) ? 0 : 1);
								weekDungeon.OnClickWeekDungeonMainViewJoinButton(stage);
							});
							CancelButtonClicked();
						}
						else
						{
							TMonoSingleton<UIDescriptionText>.Instance.AddMessage(TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString("message_cannotjointhisdungeon"));
						}
					}, false, DateTime.UtcNow, isOpen));
				}
			}
		}
	}

	/// <summary>
	/// Every click action calls this after opening its destination. It hands button index 0 to the
	/// base popup's click handler.
	/// </summary>
	public void CancelButtonClicked()
	{
		buttonClickEvent(0, true);
	}
}
