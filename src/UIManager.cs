/*
 * Keeps the current scene's full-screen UIs in a list and a stack of opened screens, and sends
 * open, close, back-button and display events through them, while popups go to a separate popup
 * manager. Initialize runs once to hook the static close event, the prefab pack, the popup manager
 * and chat listeners. InitializeCurrentSceneData and DisposeOfCurrentSceneData must bracket each
 * scene so that the list and the stack match that scene's UI Root. Open pushes a stack entry and
 * hides what lies beneath it, and every UIBase close pops the top entry and re-displays the
 * screens below it. The remaining methods fetch server data and open specific screens once the
 * replies arrive.
 */
using DCCore.Logic;
using PelbeLor.Library;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/**
 * @file    UIManager.cs
 * @brief   사용자 인터페이스를 관리하는 매니저입니다.
 *          씬 입장시 해당 씬의 UI들을 한번에 초기화 합니다.
 *          씬 퇴장시 해당 씬의 UI들을 한번에 정리합니다.
 *          팝업이 아닌 전체 화면을 차지하는 UI들도 이 매니저가 관리하며
 *          팝업류의 처리는 UIPopupManager를 통해서 합니다.
 *          화면에 보이는 UI를 변경하고 싶으면 이 매니저에게 요청합니다.
*/
public class UIManager : TMonoSingleton<UIManager>
{
    /// <summary>
    /// One entry in the opened-screen stack: the screen, the index passed to its Display, and
    /// whether it was shown over the previous screen without hiding that screen.
    /// </summary>
    [Serializable]
    private class UIHistoryData
    {
        public IUI ui;
        public int uiTypeIndex;
        public bool overBeforeUI;
        public UIType currentTypeForDebugging;

        /// <summary>
        /// Calls ui.GetUIType() at once, so ui must not be null.
        /// </summary>
        public UIHistoryData(IUI ui, int uiTypeIndex, bool overBeforeUI)
        {
            this.ui = ui;
            this.uiTypeIndex = uiTypeIndex;
            this.overBeforeUI = overBeforeUI;

            currentTypeForDebugging = ui.GetUIType();
        }

        /// <summary>
        /// Changes the index that autoDisplayOpenedBeforeUI passes to Display when this entry is
        /// shown again; the screen is not redrawn here.
        /// </summary>
        public void SetUITypeIndex(int index)
        {
            uiTypeIndex = index;
        }
    }

    /// <summary>
    /// Every screen UI known in the current scene: those found under UI Root at scene start, plus
    /// any that GetUI instantiates later. Entries can be null, and the initialize and dispose loops
    /// skip them.
    /// </summary>
    private List<IUI>                         m_currentSceneScreenUIList;
    private Dictionary<UIType, GameObject>    m_currentSceneScreenUIPrefabs;
    /// <summary>
    /// Stack of opened screens with the top at the last index; Open pushes, and closedEvent pops.
    /// </summary>
    [SerializeField]
    private List<UIHistoryData>               m_currentOpenedUIHistories;
    private UIPopupManager                    m_popupController;

    [SerializeField]
    private SceneScreenUIPrefabPack           m_sceneScreenUIPrefabPack;

    /// <summary>
    /// Path segments handed to registerListening; initializeChat rewrites the element at index 1
    /// between calls.
    /// </summary>
    public List<string> ChatChanelHierarchy;
    /// <summary>
    /// True from ClearHistories until waitForHistoriesCleared finishes. While it is set, a second
    /// ClearHistories call is ignored and closedEvent pops entries without re-displaying anything
    /// beneath them.
    /// </summary>
    private bool m_isClearing;

    [SerializeField]
    private Material m_grayscaleMaterial;

    /// <summary>
    /// Set to true when the week deck is unequipped during the adventure guild check; nothing in
    /// this class sets it back to false.
    /// </summary>
    public bool isResetWeekDeck;

    /// <summary>
    /// Raised with the screen's type whenever Open shows a screen or a close re-displays one.
    /// </summary>
    public static event Action<UIType> UIDisplayedEvent;

    /// <summary>
    /// Timing table keyed first by sector and then by name. SetTestLoadingTime overwrites a value,
    /// and AddTestLoadingTime adds to it.
    /// </summary>
    public Dictionary<string, Dictionary<string, float>> m_testLodingTime = new Dictionary<string, Dictionary<string, float>>();

    /**
     * 현재 화면에 팝업 매니저를 반환합니다.
     */
    public UIPopupManager PopupController
    {
        get
        {
            return m_popupController;
        }
    }

    /// <summary>
    /// initializeChat registers listeners on this object and subscribes onChattingReceived to it.
    /// </summary>
    public FirebaseChatting<ChatEntity> FireBaseChatting = new FirebaseChatting<ChatEntity>();

    /// <summary>
    /// Received chat messages in arrival order, trimmed by onChattingReceived to 30; notice
    /// messages are never stored here.
    /// </summary>
    public List<ChatEntity> ChatList = new List<ChatEntity>();

    public int CurrentChatChanelIndex { get; set; }

    /**
     * 로딩 테스트로 사용
     */
    public void SetTestLoadingTime(string sector, string name, float time)
    {
        // A new sector gets an empty inner dictionary first, and the time then replaces any
        // earlier value under the same name. Example: setting 1.5 and then 2.0 for one sector and
        // name leaves 2.0.
        if (m_testLodingTime.ContainsKey(sector))
        {

            if (!m_testLodingTime[sector].ContainsKey(name))
            {
                m_testLodingTime[sector].Add(name, time);
            }
            else
            {
                m_testLodingTime[sector][name] = time;
            }
        }
        else
        {
            m_testLodingTime.Add(sector, new Dictionary<string, float>());
            if (!m_testLodingTime[sector].ContainsKey(name))
            {
                m_testLodingTime[sector].Add(name, time);
            }
            else
            {
                m_testLodingTime[sector][name] = time;
            }
        }
    }

    public void AddTestLoadingTime(string sector, string name, float time)
    {
        // Same layout as SetTestLoadingTime, but an existing value is added to instead of
        // replaced. Example: 1.5 and then 2.0 leaves 3.5.
        if (m_testLodingTime.ContainsKey(sector))
        {

            if (!m_testLodingTime[sector].ContainsKey(name))
            {
                m_testLodingTime[sector].Add(name, time);
            }
            else
            {
                m_testLodingTime[sector][name] += time;
            }
        }
        else
        {
            m_testLodingTime.Add(sector, new Dictionary<string, float>());
            if (!m_testLodingTime[sector].ContainsKey(name))
            {
                m_testLodingTime[sector].Add(name, time);
            }
            else
            {
                m_testLodingTime[sector][name] += time;
            }
        }
    }

    public static event Action materialRefresh;

    /// <summary>
    /// 머터리얼 변경 시 실시간 적용을 해준다.
    /// </summary>
    public void MaterialRefresh()
    {
        // An event with no subscribers is null, so invoking it without this check would throw.
        if (materialRefresh != null)
        {
            materialRefresh();
        }
    }

    /// <summary>
    /// 싱글톤 초기화 메서드입니다.
    /// 처음 싱글톤이 초기화 될때 호출됩니다.
    /// 처음 초기화시 다른 초기화 작업들이 완료되거나 그럴 필요는 없는 데이터 관련 초기화를 진행해야합니다.
    /// </summary>
    public override void Initialize()
    {
        // The history list has to exist before closedEvent is subscribed, because closedEvent
        // reads it on the first close. The serialized prefab pack is initialized here so that
        // GetUI can instantiate screens later.
        initializeCurrentSceneScreenUIListAndCurrentOpenedUIHistories();

        addUIClosedEvent();

        loadScreenUIPackPrefab();

        initializePopupController();

        CurrentChatChanelIndex = 0;

        initializeChat();
    }

    /// <summary>
    /// 채팅 관련된 데이터를 초기화한다
    /// </summary>
    private void initializeChat()
    {
        // Calls registerListening three times with the same list object, whose second element is
        // set in turn to Notice, gacha, and then chanel1.
        ChatChanelHierarchy = new List<string>()
        {
            "LIVE",
            "Notice"
        };

        Instance.FireBaseChatting.registerListening(ChatChanelHierarchy);

        CurrentChatChanelIndex = 1;

        ChatChanelHierarchy[1] = "gacha";

        Instance.FireBaseChatting.registerListening(ChatChanelHierarchy);

        // CurrentChatChanelIndex was just set to 1, so this yields "chanel1".
        ChatChanelHierarchy[1] = string.Format("chanel{0}", CurrentChatChanelIndex);

        Instance.FireBaseChatting.registerListening(ChatChanelHierarchy);

        FireBaseChatting.OnChatReceived += onChattingReceived;

    }

    /// <summary>
    /// 우리 서버에서 메시지를 받으면 ChatList에 추가해 준다.
    /// </summary>
    private void onChattingReceived(ChatEntity entity)
    {
        // The enum loop only checks whether entity.chatType is a declared ChatType value, and a
        // message with any other value is dropped. When a non-notice message arrives and the list
        // already holds 30, the oldest entry at index 0 is removed first, so a full list stays at
        // 30.
        foreach (ChatType type in Enum.GetValues(typeof(ChatType)))
        {
            if (type == entity.chatType)
            {
                if (entity.chatType != ChatType.kNotice)
                {
                    if (ChatList.Count >= 30)
                    {
                        ChatList.RemoveAt(0);
                    }
                    ChatList.Add(entity);
                }
                break;
            }
        }
    }

    /// <summary>
    /// 모든 씬에 공통된 메서드를 연결시킵니다.
    /// </summary>
    public void InitializeDelegate()
    {
        // Kept apart from Initialize and called separately. Each call adds OnBackPressed one more
        // time, while Destroy removes only one subscription.
        addOnBackPressedCallbackEvent();
    } 

    private void initializeCurrentSceneScreenUIListAndCurrentOpenedUIHistories()
    {
        m_currentSceneScreenUIList = new List<IUI>();
        m_currentOpenedUIHistories = new List<UIHistoryData>();
    }

    private void loadScreenUIPackPrefab()
    {
        m_sceneScreenUIPrefabPack.Initialize();
    }

    private void addUIClosedEvent()
    {
        // UIBase.ClosedEvent is static, so a close from any UIBase instance reaches closedEvent
        // until Destroy removes it.
        UIBase.ClosedEvent += closedEvent;
    }

    private void addOnBackPressedCallbackEvent()
    {
        SystemManager.Instance.OnBackPressedCallback += OnBackPressed;
    }

    private void initializePopupController()
    {
        // The popup manager is created once here, and each scene later gives it its PopupCanvas in
        // InitializeCurrentSceneData.
        m_popupController = new UIPopupManager();

        m_popupController.InitializePopupList();

        m_popupController.AddPopupDestroyedEvent();
    }

    /// <summary>
    /// 싱글톤 파기 메서드입니다.
    /// 싱글톤 파기 시 호출됩니다.
    /// </summary>
    public override void Destroy()
    {
        // Static events and the singleton's back-button event keep their subscribers, so these
        // removals stop calls into this instance after it is destroyed.
        removeUIClosedEvent();

        removeOnBackPressedCallbackEvent();

        m_popupController.RemovePopupDestroyedEvent();
    }

    private void removeUIClosedEvent()
    {
        UIBase.ClosedEvent -= closedEvent;
    }

    private void removeOnBackPressedCallbackEvent()
    {
        SystemManager.Instance.OnBackPressedCallback -= OnBackPressed;
    }

    /// <summary>
    /// 각 씬이 초기화 시 호출해줘야 할 씬 데이터 초기화 메서드입니다.
    /// 각 씬이 각자 알아서 호출해줍니다.
    /// 수동으로 작성하지 않습니다.
    /// 씬 내에 UI가 바뀌어도 씬이 바뀌지 않으면 이 메서드를 다시 호출할 필요가 없습니다.
    /// </summary>
    public void InitializeCurrentSceneData()
    {
        // Needs a GameObject named UI Root with a PopupCanvas child; if Find returns null, the
        // .transform access throws.
        Transform uiRootTransform = getCurrentSceneUIRootTransform();

        setCurrentScenePopupCanvasToPopupController(uiRootTransform.FindChild("PopupCanvas"));

        SceneType            currentSceneType = SceneManager.Instance.CurrentScene;
        // The dictionary indexer throws when the current scene has no entry in SceneDataDict.
        DCCore.Logic.SceneData currentSceneData = LogicDataManager.Instance.SceneDataStorage.SceneDataDict[currentSceneType];

        setCurrentSceneScreenUIList(currentSceneData, uiRootTransform);

        // Runs after the list is filled, so that every found screen is initialized once per scene.
        initializeSceneScreenUIs();        
    }

    private Transform getCurrentSceneUIRootTransform()
    {
        return GameObject.Find("UI Root").transform;
    }

    private void setCurrentScenePopupCanvasToPopupController(Transform popupCanvas)
    {
        m_popupController.SetPopupUIRoot(popupCanvas);
    }

    private void setCurrentSceneScreenUIList(DCCore.Logic.SceneData currentSceneData, Transform UIRootTransform)
    {
        // The screen list is not cleared here; it depends on DisposeOfCurrentSceneData having
        // emptied it at the end of the previous scene.
        m_currentSceneScreenUIPrefabs = new Dictionary<UIType, GameObject>();

        // Each value is a path below UI Root whose last segment is also used as the component name
        // for GetComponent(string). Example: "Canvas/MainView" finds that child and asks it for a
        // component named MainView. A missing child is skipped, and a child without such an IUI
        // component adds null.
        foreach (var uiInfo in currentSceneData.uiList)
        {
            string path = uiInfo.Value;

            string[] splitPath = path.Split('/');

            string UIComponentName = splitPath[splitPath.Length - 1];

            Transform UIGameObject = UIRootTransform.FindChild(uiInfo.Value);

            if (null != UIGameObject)
            {
                m_currentSceneScreenUIList.Add(UIGameObject.GetComponent(UIComponentName) as IUI);
            }
        }
    }

    private void initializeSceneScreenUIs()
    {
        int count = m_currentSceneScreenUIList.Count;
        for(int i=0; i<count; i++)
        {
            if(m_currentSceneScreenUIList[i] != null)
                m_currentSceneScreenUIList[i].Initialize();
        }
    }

    /// <summary>
    /// 각 씬이 파기 시 호출해줘야 합니다.
    /// 각 씬이 각자 알아서 호출해줍니다.
    /// 수동으로 작성하지 않습니다.
    /// </summary>
    public void DisposeOfCurrentSceneData()
    {
        // UIs are disposed before the list is cleared, because clearing drops the references
        // needed to reach them. Clearing the history closes nothing, so closedEvent does not run
        // for those entries.
        disposeOfSceneScreenUIs();

        clearCurrentSceneScreenUIListAndCurrentOpenedUIHistories();
    }

    private void disposeOfSceneScreenUIs()
    {
        int count = m_currentSceneScreenUIList.Count;
        for (int i = 0; i < count; i++)
        {
            if (m_currentSceneScreenUIList[i] != null)
                m_currentSceneScreenUIList[i].Dispose();
        }
    }

    private void clearCurrentSceneScreenUIListAndCurrentOpenedUIHistories()
    {
        m_currentSceneScreenUIList.Clear();
        m_currentOpenedUIHistories.Clear();
    }

    /// <summary>
    /// 원하는 UIType의 UI를 화면에 보여줍니다.
    /// </summary>
    public IUI Open(UIType type, int uiScreenType = 0, bool overBeforeUI = false)
    {
        // GetUI creates the screen if the scene lacks it. The new entry is pushed only after
        // hideRecentScrrenUI so that the hide loop does not hide the new screen, and Display runs
        // last with the stored uiScreenType. Opening a screen that is already in the history
        // pushes a second entry for the same object.
        IUI ui = GetUI(type);

        ui.Open();

        if (false == overBeforeUI && m_currentOpenedUIHistories.Count > 0)
        {
            hideRecentScrrenUI();
        }

        addCurrentOpenedUIHistories(new UIHistoryData(ui, uiScreenType, overBeforeUI));

        ui.Display(uiScreenType);

        sendUIDisplayedEvent(type);

        return ui;
    }

    private void hideRecentScrrenUI()
    {
        // Walks down from the top, hiding each entry, and stops after the first entry that was not
        // opened over its predecessor, or at entry 0. Example: with history [A, B, C(over)], C and
        // then B are hidden and A is left as it is.
        for (int i = m_currentOpenedUIHistories.Count - 1; i >= 0; i--)
        {
            UIHistoryData historyData = m_currentOpenedUIHistories[i];

            historyData.ui.Hide();

            if (historyData.overBeforeUI == false || i == 0)
                break;
        }
    }

    private void addCurrentOpenedUIHistories(UIHistoryData historyData)
    {
        m_currentOpenedUIHistories.Add(historyData);
    }

    private void sendUIDisplayedEvent(UIType type)
    {
        if (UIDisplayedEvent != null)
        {
            UIDisplayedEvent(type);
        }
    }

    /// <summary>
    /// Closes every entry except the bottom one, from the top down. The coroutine then waits until
    /// closedEvent has popped the history down to one entry before it calls clearDone. A call made
    /// while a clear is running is ignored, and its clearDone never runs.
    /// </summary>
    public void ClearHistories(Action clearDone)
    {
        if (false == m_isClearing)
        {
            m_isClearing = true;

            for (int i = m_currentOpenedUIHistories.Count - 1; i > 0; i--)
            {
                m_currentOpenedUIHistories[i].ui.Close();
            }

            // The coroutine is started by its name as a string, so renaming
            // waitForHistoriesCleared without updating this string stops it from starting.
            StartCoroutine("waitForHistoriesCleared", clearDone);
        }
    }

    private IEnumerator waitForHistoriesCleared(Action clearDone)
    {
        // Checks once per frame. With one entry or none, the loop is skipped and clearDone runs
        // before StartCoroutine returns.
        while (m_currentOpenedUIHistories.Count > 1)
        {
            yield return null;
        }

        if (clearDone != null)
        {
            clearDone();
        }

        m_isClearing = false;
    }

    /// <summary>
    /// Only records the index on the top entry for its next re-display and does not call Display
    /// now; with an empty history, nothing happens.
    /// </summary>
    public void ChangeCurrentUIScreenType(int type)
    {
        if(m_currentOpenedUIHistories.Count > 0)
        {
            m_currentOpenedUIHistories[m_currentOpenedUIHistories.Count-1].SetUITypeIndex(type);
        }        
    }

    public IUI GetCurrentUI()
    {
        if(m_currentOpenedUIHistories.Count > 0)
        {
            return m_currentOpenedUIHistories[m_currentOpenedUIHistories.Count-1].ui;
        }

        return null;
    }

    /// <summary>
    /// Returns 0 for an empty history, which matches Open's default uiScreenType.
    /// </summary>
    public int GetCurrentUIScreenType()
    {
        if (m_currentOpenedUIHistories.Count > 0)
        {
            return m_currentOpenedUIHistories[m_currentOpenedUIHistories.Count - 1].uiTypeIndex;
        }

        return 0;
    }


    /// <summary>
    /// 원하는 UIType의 UI를 닫습니다.
    /// 닫힘 이후 기록에서 UI가 사라집니다.
    /// </summary>
    public void Close(UIType type)
    {
        // GetUI may instantiate the screen just to close it. Any change to the history comes from
        // closedEvent, which removes the top entry whichever screen was closed.
        IUI ui = GetUI(type);

        ui.Close();
    }

    /// <summary>
    /// UIBase의 닫힘 이벤트가 호출 됐을때 가장 최근의 UI 기록을 제거합니다.
    /// 해당 UI를 닫았을때 다시 이전의 UI를 보여줄 필요가 있는지 체크하고
    /// 필요한 경우 이전의 UI를 Display합니다.
    /// </summary>
    private void closedEvent()
    {
        // With an empty history, a close changes nothing here.
        if (m_currentOpenedUIHistories.Count > 0)
        {
            // The last entry is removed without checking that it belongs to the UI that raised the
            // close.
            removeHistoryAt(m_currentOpenedUIHistories.Count - 1);

            // This runs after the pop, and only while an entry is left to re-display.
            if (m_isClearing == false && m_currentOpenedUIHistories.Count > 0)
                autoDisplayOpenedBeforeUI(m_currentOpenedUIHistories.Count - 1);
        }
    }

    private void removeHistoryAt(int index)
    {
        m_currentOpenedUIHistories.RemoveAt(index);
    }

    private void autoDisplayOpenedBeforeUI(int index)
    {
        UIHistoryData historyData = m_currentOpenedUIHistories[index];

        // A screen opened with overBeforeUI was drawn over the one beneath it, so the one beneath
        // is re-displayed first, recursively, down to entry 0. Example: with history
        // [A, B, C(over), D(over)], closing D re-displays B and then C.
        if (historyData.overBeforeUI && index > 0)
        {
            autoDisplayOpenedBeforeUI(index - 1);
        }

        // Uses the entry's stored index, which ChangeCurrentUIScreenType may have changed since
        // Open.
        historyData.ui.Display(historyData.uiTypeIndex);

        sendUIDisplayedEvent(historyData.ui.GetUIType());
    }

    /// <summary>
    /// 원하는 UIType의 UI를 가져옵니다.
    /// 만약 Scene 데이터에 존재하지 않는 UIType을 지정한다면 
    /// 구조상 예측하지 못한 문제가 생길 수 있으므로 방어로직으로
    /// 강제로 Scene이 알지못하는  UIType을 괄호로서 로드하는 코드를 작성했지만
    /// GetUI 외부에서도 사용할 여지가 있으므로 방어코드를 GetUI것과 함수로 분리할 필요가 있습니다.
    /// </summary>
    public IUI GetUI(UIType type)
    {
        // Matches on GetUIType against the known screens, and a screen it finds is returned
        // without being initialized again. On a miss, the prefab is instantiated under UI
        // Root/Canvas, initialized, and added to the list, so later calls reuse it and
        // DisposeOfCurrentSceneData disposes it.
        IUI ui = m_currentSceneScreenUIList.Find((x) => { return x.GetUIType() == type; });

        if (ui != null)
            return ui;


        Transform uiRootTransform = getCurrentSceneUIRootTransform().FindChild("Canvas");

        ui = InstantiationHelper.Instantiate<IUI>(m_sceneScreenUIPrefabPack.SceneUIPrefabDict[type], uiRootTransform, false);

        ui.Initialize();

        m_currentSceneScreenUIList.Add(ui);

        return ui;
    }

    public void CloseAll()
    {
        // Active screens are first copied into a separate list, so any change to
        // m_currentSceneScreenUIList during a Close does not disturb the loop.
        List<IUI> activeUI = m_currentSceneScreenUIList.FindAll((x) => { return true == x.IsActive(); });

        foreach(var e in activeUI)
        {
            e.Close();
        }
    }

    /// <summary>
    /// 이벤트 시스템이 백버튼이 눌렸다는 이벤트를 발생시키면
    /// 해당 메서드가 발생됩니다.
    /// 화면이 백버튼을 받아서 반응해야 하는 경우의 우선순위를 체크하여
    /// 누구에게 백버튼 눌림 처리를 할지 결정합니다.
    /// </summary>
    public void OnBackPressed()
    {
        // A popup gets the press first. Otherwise the history is offered the press from the top
        // down, and the first screen that returns true consumes it, so lower screens see the press
        // only when every screen above returns false.
        if (true == m_popupController.CheckShoudCloseAPopupAndClose())
            return;

        for (int i = m_currentOpenedUIHistories.Count - 1; i >= 0; --i)
        {
            if (true == m_currentOpenedUIHistories[i].ui.OnBackPressed())
                return;
        }
    }

    /// <summary>
    /// 메인메뉴를 활성화시킨다.
    /// </summary>
    public void ActiveMenu()
    {
        // Looks up the account data for the user's current level. Each listed name is found with
        // GameObject.Find and must carry an Image on the object itself; only direct children are
        // touched, and children without an Image are skipped.
        AccountData accountData = LogicDataManager.Instance.AccountDataStorage.AccountDataDict[UserManager.Instance.Level];

        //열리는 컨텐츠
        foreach (string openContent in accountData.open_contents)
        {
            GameObject obj = GameObject.Find(openContent);

            if (obj != null)
            {
                // Setting the material to null puts the Image back on the default UI material,
                // which clears the grayscale look applied to locked contents below.
                obj.GetComponent<Image>().material = null;
                int childrenCount = obj.transform.childCount;

                //자식이 있으면 자식도 다 활성화 한다.
                if (childrenCount != 0)
                {
                    for (int index = 0; index < childrenCount; index++)
                    {
                        Transform childTransform = obj.transform.GetChild(index);

                        Image childImage = childTransform.gameObject.GetComponent<Image>();

                        if (childImage != null)
                        {
                            childImage.material = null;
                        }
                    }
                }
            }
        }

        //닫혀 있는 컨텐츠
        foreach (string lockContent in accountData.lock_contents)
        {
            GameObject obj = GameObject.Find(lockContent);

            if (obj != null)
            {
                int childrenCount = obj.transform.childCount;

                //자식이 있으면 자식도 다 회색 처리 한다.
                if (childrenCount != 0)
                {
                    for (int index = 0; index < childrenCount; index++)
                    {
                        Transform childTransform = obj.transform.GetChild(index);

                        Image childImage = childTransform.gameObject.GetComponent<Image>();

                        if (childImage != null)
                        {
                            childImage.material = m_grayscaleMaterial;
                        }
                    }
                }

                // The object's own Image gets the grayscale material after its children, the same
                // set of Images that the open-content loop clears.
                obj.GetComponent<Image>().material = m_grayscaleMaterial;
            }
        }
    }

    /// <summary>
    /// 던전 친구 목록 UI 표시
    /// </summary>
    /// <param name="playType"></param>
    /// <param name="joinDungeonButtonClicked"></param>
    public void OpenSelectFriendView(PlayType playType, Action joinDungeonButtonClicked)
    {
        // The screen opens in the callback whatever the error value. The reset, play type and join
        // handler are applied after Open, so after Display has already run.
        DungeonManager.Instance.RequestDungeonHelper(false, playType, (error) => 
        {
            UIFriendCardView selectFriendCardView = Open(UIType.kSelectFriendCard) as UIFriendCardView;

            selectFriendCardView.ResetFriendCard();

            selectFriendCardView.SetCurrentPlayType(playType);

            selectFriendCardView.SetJoinDungeonButtonClickedEvent(joinDungeonButtonClicked);
        });
    }

    /// <summary>
    /// 카드 정보 표시
    /// </summary>
    /// <param name="monsterCard"></param>
    public UIOtherMonsterCardInformationView OpenOtherMonsterCardInformationView(ClientMonsterCard monsterCard)
    {
        // The screen is fetched first so that the card is set before Open calls Display; Open's
        // own GetUI then finds the same object.
        UIOtherMonsterCardInformationView screen = GetUI(UIType.kOtherMonsterCardInformation) as UIOtherMonsterCardInformationView;

        screen.SetMonsterCard(monsterCard);

        Open(UIType.kOtherMonsterCardInformation);

        return screen;
    }

    public void OpenAdventureGuild(Action taskDone)
    {
        // The guild screen opens only after the coroutine's data checks finish, and taskDone runs
        // after Open.
        StartCoroutine(initailizeAdventureGuildView(() =>
        {
            Open(UIType.kAdventureGuild);
            if (taskDone != null)
            {
                taskDone();
            }
        }));
    }

    /// <summary>
    /// 모험 길드 오픈 전 배틀 주간 갱신 체크 후 모험 길드 창 오픈
    /// </summary>
    /// <param name="taskDone"></param>
    /// <returns></returns>
    IEnumerator initailizeAdventureGuildView(Action taskDone)
    {
        // Raid data is requested first, and week data only after the raid reply arrives. The
        // success flags are ignored, so a failed request still lets the view open.
        UIIndicator.Display(true, true);

        bool battleFieldRaidInfoReceived = false;
        bool battleWeekInfoReceived = false;
        bool isResetWeek = false;

        if (!battleWeekInfoReceived)
        {
            RequestBattleFieldRaidData((fieldRaidSucceed) =>
            {
                battleFieldRaidInfoReceived = true;
                RequestBattleWeekData((battleWeekSucceed) =>
                {
                    battleWeekInfoReceived = true;

                    // Holds the week data's start date converted from its timestamp.
                    DateTime lastPlayTime = DCCore.Data.TimeUtility.GetTimeFromTimestamp(UserManager.Instance.BattleWeekDataResult.startDate);
                    // isResetWeek is set at once in every branch except one. It waits for
                    // unequipWeekDeck only when GetDeckNumberNullCheck returns false, the week
                    // deck's stamp is before the start date, and the offset current time is
                    // already past that start date.
                    if (UserManager.Instance.UserMonsterCardBag.GetDeckNumberNullCheck((int)DecK.kWeekDungeon) == false)
                    {
                        if (UserMonsterCardBag.GetWeekDungeonDeckTimeStamp() < lastPlayTime)
                        {
                            if (DateTime.UtcNow.AddHours(LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.time_offset) > lastPlayTime)
                            {
                                StartCoroutine(unequipWeekDeck(() =>
                                {
                                    isResetWeekDeck = true;
                                    isResetWeek = true;
                                }));
                            }
                            else
                            {
                                isResetWeek = true;
                            }
                        }
                        else
                        {
                            isResetWeek = true;
                        }
                    }
                    else
                    {
                        isResetWeek = true;
                    }
                });
            });
        }

        // Waits for both server replies and for the week-deck check. If a request callback never
        // fires, this loop never ends and the indicator stays shown.
        while (!battleFieldRaidInfoReceived || !battleWeekInfoReceived || isResetWeek == false)
        {
            yield return null;
        }

        UIIndicator.Display(false, true);

        if (taskDone != null)
        {
            taskDone();
        }
    }

    /// <summary>
    /// The error string is turned into a success flag: null or empty counts as success.
    /// </summary>
    void RequestBattleInfiniteData(Action<bool> taskDone)
    {
        UserManager.Instance.RequestBattleInfiniteData((error) =>
        {
            taskDone(string.IsNullOrEmpty(error));
        });
    }

    void RequestBattleFieldRaidData(Action<bool> taskDone)
    {
        UserManager.Instance.RequestBattleFieldRaidData((error) =>
        {
            taskDone(string.IsNullOrEmpty(error));
        }, true);
    }

    void RequestBattleWeekData(Action<bool> taskDone)
    {
        UserManager.Instance.RequestBattleWeekData((error) =>
        {
            taskDone(string.IsNullOrEmpty(error));
        }, true);
    }

    /// <summary>
    /// 주간 배틀 덱 장착 초기화
    /// </summary>
    /// <param name="taskDone"></param>
    /// <returns></returns>
    IEnumerator unequipWeekDeck(Action taskDone)
    {
        // Waits for the reply whatever its outcome, so taskDone runs even when the unequip request
        // failed.
        UIIndicator.Display(true, true);

        bool unequipped = false;
        if (!unequipped)
        {
            unequiprequst((int)DecK.kWeekDungeon, (succeed) =>
            {
                unequipped = true;
            });
        }

        while (!unequipped)
        {
            yield return null;
        }

        UIIndicator.Display(false, true);

        if (taskDone != null)
        {
            taskDone();
        }
    }

    void unequiprequst(int deckNumber, Action<bool> taskDone)
    {
        // Sends four zero card ids for the deck. Only on success is the local deck updated with
        // the same list; on error, local state is left as it is and taskDone gets false.
        var unequipList = new List<ulong>() { 0, 0, 0, 0 };

        MonsterCardEquipAllRequest reqMsg = new MonsterCardEquipAllRequest();
        reqMsg.deckId = (uint)deckNumber;
        reqMsg.cardIds = unequipList;

        NetworkManager.Instance.RequestMessage(reqMsg, () =>
        {
            UserManager.Instance.UserMonsterCardBag.UpdateDeck(deckNumber, unequipList);
            taskDone(true);

        }, (error) =>
        {
            taskDone(false);
        });
    }

    /// <summary>
    /// 무한던전 화면 열기
    /// </summary>
    /// <param name="refresh"></param>
    public void OpenInfiniteDungeonView(bool refresh = false)
    {
        // Both branches end the same way, and refresh only adds a request for infinite-dungeon
        // data first, continuing whatever the error. The indicator is hidden only inside the
        // ranker callback, so it stays shown until that callback fires.
        UIIndicator.Display(true, true);

        //데이터 갱신 요청 후 화면 열기
        if (refresh)
        {
            UserManager.Instance.RequestBattleInfiniteData((error) =>
            {
                var screen = GetUI(UIType.kInfiniteDungeon) as UIInfiniteDungeonView;

                screen.RequestDefaultRankerData(() =>
                {
                    Open(UIType.kInfiniteDungeon);
                    UIIndicator.Display(false, true);
                });
            });
        }
        //바로 화면 열기
        else
        {
            var screen = GetUI(UIType.kInfiniteDungeon) as UIInfiniteDungeonView;

            screen.RequestDefaultRankerData(() =>
            {
                Open(UIType.kInfiniteDungeon);
                UIIndicator.Display(false, true);
            });
        }
    }

    public void OpenCompertitionView(Action taskDone = null)
    {
        // Chains the PvP data, the infinite data and the infinite screen's ranker data before the
        // competition screen opens, and no step checks its error. taskDone runs before the
        // indicator is hidden.
        UIIndicator.Display(true, true);

        UserManager.Instance.RequestPvPData((pvpError) =>
        {
            UserManager.Instance.RequestBattleInfiniteData((error) =>
            {
                var screen = GetUI(UIType.kInfiniteDungeon) as UIInfiniteDungeonView;

                screen.RequestDefaultRankerData(() =>
                {
                    Open(UIType.kCompetition);
                    if (taskDone != null)
                    {
                        taskDone();
                    }
                    UIIndicator.Display(false, true);
                });
            });
        });
    }
    #region 변신고 관련
    /// <summary>
    /// 변신고 window 열기
    /// </summary>
    /// <param name="info"></param>
    public UIFieldRaidView OpenFieldRaidView(BattleFieldRaidInfo info)
    {
        // The raid data comes from BattleFieldRaidDataDict keyed by raidId, and the clear count is
        // 1 or 0 from info.isClear. The view data is set before Open so that Display sees it, and
        // the boss UIs are drawn after Open.
        var screen = GetUI(UIType.kFieldRaid) as UIFieldRaidView;

        BattleFieldRaidData data = LogicDataManager.Instance.BattleFieldRaidDataStorage.BattleFieldRaidDataDict[(int)info.raidId];
        List<DungeonClearInfo> clearInfos = DungeonManager.Instance.DungeonClearInfos.FindAll((DungeonClearInfo clearInfo) =>
        {
            return (clearInfo.playType == (int)PlayType.kFieldRaid && clearInfo.index == info.scheduleId);
        });

        int clearCount = info.isClear ? 1 : 0;

        screen.SetFieldRaidData(info, data, clearCount);
        Open(UIType.kFieldRaid);

        screen.DrawBossMonsterUIs();

        return screen;
    }
    #endregion
    #region 요일 던전 관련
    /// <summary>
    /// 요일던전 window 열기
    /// </summary>
    public UIDayOfWeekDungeonView OpenDayOfWeekView()
    {
        // The day comes from UTC shifted by time_offset hours, the same shift the adventure guild
        // check uses. Example: with an offset of 9, Monday 20:00 UTC becomes Tuesday 05:00, so
        // Tuesday is used.
        DayOfWeek now = DateTime.UtcNow.AddHours(LogicDataManager.Instance.GlobalValueDataStorage.GlobalValueData.time_offset).DayOfWeek;

        var openedSymbolDict = DungeonManager.Instance.GetOpenedSymbolDict(now);

        var screen = GetUI(UIType.kDayOfWeekDungeon) as UIDayOfWeekDungeonView;
        screen.SetView(now, openedSymbolDict);
        screen.SetDefaultTab();
        Open(UIType.kDayOfWeekDungeon);

        return screen;
    }
    #endregion

    /// <summary>
    /// 대전 메인창 열기
    /// </summary>
    public void OpenPvPMainView()
    {
        // PvP data is requested only when PVPInfo is null, and the main view opens after the
        // request whatever the error.
        if (UserManager.Instance.PVPInfo == null)
        {
            UserManager.Instance.RequestPvPData((pvpError) =>
            {
                openPvPMainView();
            });
        }
        else
        {
            openPvPMainView();
        }
    }

    private void openPvPMainView()
    {
        // The screen is created first if needed, before the ranking request for the user's own
        // uid, and Open runs in the callback whatever the error.
        GetUI(UIType.kPvPMain);

        RankingManager.Instance.RequestPvPRanking(
            new List<ulong>() { UserManager.Instance.UserProperty.uid }, (error) =>
            {
                Open(UIType.kPvPMain);
            });
    }

    /// <summary>
    /// 대전 준비창 열기
    /// </summary>
    public void OpenPvPReadyView()
    {
        // A match is requested only when CurrentMatchData is null, and in both paths the indicator
        // is hidden right after Open.
        UIIndicator.Display(true, true);

        //대전 매칭 결과 요청
        if (UserManager.Instance.CurrentMatchData == null)
        {
            UserManager.Instance.RequestPvPMatch((error) =>
            {
                Open(UIType.kPvPReady);
                UIIndicator.Display(false, true);
            }, false);
        }
        else
        {
            Open(UIType.kPvPReady);
            UIIndicator.Display(false, true);
        }
    }

    /// <summary>
    /// 대전 랭킹창 열기
    /// </summary>
    public void OpenPvPRankingView()
    {
        // The screen opens only from the ranker-data callback, and no loading indicator is shown
        // while the request is pending.
        var screen = GetUI(UIType.kPvPRank) as UIPvPRank;

        screen.RequestDefaultRankerData(() =>
        {
            Open(UIType.kPvPRank);
        });
    }
}
