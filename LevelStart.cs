/*
 * Sets LoadingController to level 0 with EasyClixClassic as its target scene, then loads the
 * Loading scene.
 */
using UnityEngine;

/// <summary>
/// 从第一关开始LoadingController.paramInt所选的模式，经Loading场景进入游戏
/// </summary>
public class LevelStart
{
    public void Start()
    {
        LoadingController.level = 0;
        LoadingController.targetSceneName = "EasyClixClassic";
        Application.LoadLevel("Loading");
    }
}
