// PreloadScene, the first scene: the services that live for the whole run (each keeps itself with
// DontDestroyOnLoad) and PreloadSceneManager, which opens the tutorial or the main menu.
// TutorialSceneManager comes back here when the dictionary is not loaded yet; services that
// already exist are not made twice.
using UnityEngine;
using static Build;

public static class PreloadScene
{
    public static void Build()
    {
        MainCamera();
        // UserDataManager first: the others read the user data in their Start.
        Service<UserDataManager>();
        Service<GeneralService>();
        Service<AIPlayersData>();
        Service<FacebookService>();
        Service<ScoreService>();
        Service<BountyService>();
        Service<UserWordsLibrary>();
        Service<LocalNotificationService>();
        Service<IAPService>();
        Add<PreloadSceneManager>(Go("PreloadSceneManager"));
    }

    static void Service<T>() where T : SolvaraMonoSingleton<T>
    {
        if (SolvaraMonoSingleton<T>.Reference == null)
            Add<T>(Go(typeof(T).Name));
    }
}
