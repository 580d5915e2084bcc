using UnityEngine;

public abstract class SubWindowBase : Window
{
    /// <summary>
    /// GUI프로그램의 전체 구조를 보여 주는 클래스인 GUI_MAIN.cs 클래스 참조를 준비한다.
    /// </summary>

    private TaskEditor _guiMain;

    public TaskEditor GUIMain //GUIMain 클래스 참조 변수
    {
        get
        {
            // If the instance is not a TaskEditor, the cast gives null and the lookup repeats on
            // every get.
            if (_guiMain == null)
            {
                _guiMain = (SingletonBase<GUIMainBase>.Instance as TaskEditor);
            }
            return _guiMain;
        }
    }

    /// <summary>
    /// 서브 윈도우들이 갖고 있어야 할 멤버 함수 선언
    /// </summary>

    public abstract void OnRegisterEvent();
    public abstract void OnLoadData();
}
