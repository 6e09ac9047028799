/*
 * Keeps a fixed roster of five computer opponents in parallel static arrays (name, highscore, ID),
 * all addressed by the same index 0 to 4. Because each ID is just its index written as a string,
 * FacebookIdToIdx turns an ID back into that index and IsAIPlayer recognises it. Photos are loaded
 * lazily from Resources on the first request, one per name plus a sixth default user picture
 * stored at index NumberOfAI.
 */
using System;
using UnityEngine;

public class AIPlayersData : SolvaraMonoSingleton<AIPlayersData> {
    private const string AI_PHOTOS_PATH = "AIPhotos/";
    private static readonly int NumberOfAI = 5;
    /// <summary>
    /// Names, Highscores and IDs are parallel: entry i of each describes the same opponent, so they
    /// must stay the same length and order.
    /// </summary>
    private static string[] Names = { "GrandMaster", "Master", "Expert", "Intermediate", "Novice" };
    private static int[] Highscores = { 1500, 1000, 600, 300, 100 };
    private static string[] IDs = { "0", "1", "2", "3", "4" };
    private Texture2D[] Photos;

    protected override void Awake() {
        base.Awake();
        // Keeps the roster and any loaded photos alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    /**
     * Return how many AI players
     */
    public int NumAI {
        get {
            return NumberOfAI;
        }
    }

    public static string GetFacebookIdStatic(int index) {
        return IDs[index];
    }

    public string GetFacebookId(int index) {
        return IDs[index];
    }

    public int FacebookIdToIdx(string fbid) {
        // Any numeric text parses without a range check; non-numeric text throws a
        // FormatException.
        return int.Parse(fbid);
    }

    public bool IsAIPlayer(string fbid) {
        for (int i = 0; i < IDs.Length; i++) {
            // Exact string comparison; a null argument matches nothing and yields false.
            if (IDs[i].Equals(fbid)) {
                return true;
            }
        }
        return false;
    }

    /**
     * Return the Name of the AI, under the index
     */
    public string GetName(int index) {
        return Names[index];
    }

    /**
     * Return the Highscore of the AI, under the index
     */
    public int GetAIHighscore(int index) {
        return Highscores[index];
    }

    /**
     * return a texture of the AI photo. index is from 0 - ( (NumberOfAI)-1 )
     * index == NumberOfAI, return user's default pic.
     */
    public Texture2D GetAIPhoto(int index) {
        if (Photos == null) { // Load all photos for 5 ai players + USER
            // Six slots: five opponents plus the default user picture at index 5.
            Photos = new Texture2D[NumberOfAI + 1];
            for (int i = 0; i < Photos.Length; i++) {
                if (i < NumberOfAI) {
                    // The path is built from the opponent's name, for example "AIPhotos/Master"; a
                    // missing asset leaves the slot null.
                    Photos[i] = Resources.Load<Texture2D>(AI_PHOTOS_PATH + Names[i]);
                } else {
                    Photos[i] = Resources.Load<Texture2D>(AI_PHOTOS_PATH + "User_Default");
                }
            }
        }
        // Index 5 returns the default user picture; 6 or more throws.
        return Photos[index];
    }

    public Texture2D GetUserDefaultPhoto() {
        if (Photos == null) { // Load all photos for 5 ai players + USER
            Photos = new Texture2D[NumberOfAI + 1];
            for (int i = 0; i < Photos.Length; i++) {
                if (i < NumberOfAI) {
                    Photos[i] = Resources.Load<Texture2D>(AI_PHOTOS_PATH + Names[i]);
                } else {
                    Photos[i] = Resources.Load<Texture2D>(AI_PHOTOS_PATH + "User_Default");
                }
            }
        }
        return Photos[NumberOfAI];
    }
}
