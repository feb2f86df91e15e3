namespace DCCore.Logic
{
    /// <summary>A full screen that UIManager opens, hides and closes.</summary>
    public interface IUI
    {
        UIType GetUIType();
        void Initialize();
        void Dispose();
        void Open();
        void Display(int uiScreenType);
        void Hide();
        void Close();
        bool IsActive();
        bool OnBackPressed();
    }
}
