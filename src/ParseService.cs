/*
 * Wraps Parse calls for device-based accounts and per-stage leaderboards. Login and SignUp use the
 * device's unique identifier as the username and a hashed constant as the password. Score queries
 * read the class named by Stage.LeaderBoardName. SaveScore uploads a stage's top score without
 * waiting, and it marks the stage saved and stores it locally only after the chained save
 * completes.
 */
using UnityEngine;
using System.Collections;
using System.Threading.Tasks;
using Parse;
using System.Collections.Generic;
using System;
using System.Linq;

public class ParseService : MonoBehaviour
{
    static bool ValidUser() {
        // Uploads require both a Parse session and an entered username.
        return ParseUser.CurrentUser != null && Singleton<PlayerSession>.Instance.Info.HasEnteredUsername();
    }

    public static Task Login() {
        // Every device hashes the same constant, so the device identifier alone separates
        // accounts.
        string pass = NetworkUtils.SHAHash("SHARED_PASSWORD_PLACEHOLDER");
        return ParseUser.LogInAsync(SystemInfo.deviceUniqueIdentifier, pass);
    }

    public static Task SignUp() {
        var user = new ParseUser() {
            Username = SystemInfo.deviceUniqueIdentifier,
            Password = NetworkUtils.SHAHash("SHARED_PASSWORD_PLACEHOLDER"),
        };           
        return user.SignUpAsync();
    }

	public static Task<IEnumerable<ParseObject>> GetScores(string leaderBoardName)
	{
        var query = ParseObject.GetQuery(leaderBoardName)
            .OrderByDescending("score")
            .WhereNotEqualTo("playername", "undefined")
            .Limit(100);
        return query.FindAsync();
	}

    public static Task<int> GetRank(Stage stage)
    {
        ParseQuery<ParseObject> query = ParseObject.GetQuery(stage.LeaderBoardName())
            .WhereGreaterThanOrEqualTo("score", stage.top_score);
        return query.CountAsync();
    }
    
    public static void SaveScore(Stage stage) 
    {        
        // Returns early when no upload is pending or the user cannot post.
        if (!ValidUser() || stage.savedToCloud) 
            return;

        ParseObject gameScoreObject = null;

        ParseObject.GetQuery(stage.LeaderBoardName())
            .WhereEqualTo("username", SystemInfo.deviceUniqueIdentifier)
            .FindAsync()
            .OnMainThread()
            .Then(t => {
                //Check if this user exists already
                IEnumerable<ParseObject> results = t.Result;
                List<ParseObject> query = results.ToList();
                // Reuses the first row already stored for this device, so a device updates its
                // entry instead of adding one; otherwise a new row is created.
                if (query.Count() > 0) {
                    gameScoreObject = query[0];
                }

                if (gameScoreObject == null) {                                        
                    gameScoreObject = new ParseObject(stage.LeaderBoardName());
                }

                gameScoreObject["playername"] = Singleton<PlayerSession>.Instance.Info.playerName;
                gameScoreObject["playeremail"] = Singleton<PlayerSession>.Instance.Info.playerEmail;
                gameScoreObject["score"] = stage.TopScore;
                gameScoreObject["username"] = SystemInfo.deviceUniqueIdentifier;

            }).Then(t =>
            {
                //Add/modify/save score for this user
                return gameScoreObject.SaveAsync();
            })
            .Then(() => { 
                // Set only in this last step, so until it runs the stage stays pending and each
                // TopScore set calls SaveScore again.
                stage.savedToCloud = true;
                Stages.Save(stage);
            });
    }
}
