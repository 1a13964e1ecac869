/*
 * Sends collected level and world analytics to a web endpoint and renders the stored records as a
 * report page. `SendLevelInfo` first makes sure the static `UserName` is known, either from
 * `PlayerPrefs` or by asking the server once and caching the answer. Only then does it post the
 * data in a MEC coroutine and report the result through the success or error callback.
 * `ConvertToHtml` builds a PHP script that echoes an HTML table, using helpers that format bonus
 * lists, estimation labels and escaped descriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MEC;
using UnityEngine;

/// <summary>
/// The success callback receives a new instance with `Data` left unset; the server's reply is only
/// logged.
/// </summary>
public class ResponceData
{
	public ResponceData() { }

	public object Data { get; set; }
}

public class AnalyticsNetworkData
{
	public AnalyticsAssistant.LevelContainer Levels;
	public AnalyticsAssistant.WorldContainer Worlds;

	public AnalyticsNetworkData() { }
}

public static class AnalyticsNetwork
{
	// The analytics server's address: the setting ANALYTICS_HOST, else the server on this machine.
	static readonly string Host = Environment.GetEnvironmentVariable("ANALYTICS_HOST") ?? "http://127.0.0.1:8090/projects/analytics";
	/// <summary>
	/// Shared by every request and appended to the levels URL. `CheckUserName` replaces it with the
	/// stored value, which is an empty string when no name has been saved yet.
	/// </summary>
	public static string UserName = "Unknown";

	/// <summary>
	/// Runs the upload only after a user name is available. If the name lookup fails, `onError` is
	/// called and nothing is posted.
	/// </summary>
	public static void SendLevelInfo(string levels, string worlds, Action<ResponceData> onSuccess, Action onError)
	{
		CheckUserName(()=> MEC.Timing.RunCoroutine(SendLevelInfoRoutine(levels, worlds, onSuccess, onError)), onError);
	}

	public static IEnumerator<float> SendLevelInfoRoutine(string levels, string worlds, Action<ResponceData> onSuccess, Action onError)
	{
		Debug.Log("WWW:SendLevelInfo");

		WWWForm form = new WWWForm();
		form.AddField("levels", levels);
		form.AddField("worlds", worlds);

		// Passing a form makes this a POST with "levels" and "worlds" as fields, while the action
		// and user go in the query string.
		WWW web = new WWW(Host + "/analytics.php?action=levels&user=" + UserName, form);
		// Suspends the coroutine until the request finishes, successfully or not, so `text` and
		// `error` can be read below.
		yield return Timing.WaitUntilDone(web);

		string response = web.text;
		Debug.Log("WWW: SendLevelInfo Response: " + response);

		// Any non-empty error string counts as failure, even if a body was received.
		if (!string.IsNullOrEmpty(web.error))
		{
			Debug.Log("WWW:SendLevelInfo error: " + web.error);
			if (onError != null)
				onError();
			yield break;
		}

		var data = new ResponceData()
		{

		};

		if (onSuccess != null)
			onSuccess(data);
	}

	/// <summary>
	/// If a name is already stored, `onSuccess` runs immediately on the caller's frame; otherwise
	/// it runs later from the fetch coroutine, or `onError` runs if the fetch fails.
	/// </summary>
	public static void CheckUserName(Action onSuccess, Action onError = null)
	{
		UserName = PlayerPrefs.GetString("ServerUserName");

		if (!string.IsNullOrEmpty(UserName))
		{
			if (onSuccess != null)
			{
				onSuccess();
			}
		}
		else
		{
			Timing.RunCoroutine(GetUserNameRoutine(onSuccess, onError));
		}
	}

	public static IEnumerator<float> GetUserNameRoutine(Action onSuccess, Action onError)
	{
		Debug.Log("WWW:GetUserName");

		// Plain GET with no form; the whole response body is taken as the new user name.
		WWW web = new WWW(Host + "/analytics.php?action=get_user_name");
		yield return Timing.WaitUntilDone(web);

		string response = web.text;
		Debug.Log("WWW: SendLevelInfo Response: " + response);

		if (!string.IsNullOrEmpty(web.error))
		{
			Debug.Log("WWW:SendLevelInfo error: " + web.error);
			if (onError != null)
				onError();
			yield break;
		}

		// An empty body with no transport error still counts as failure and calls `onError`.
		if (!string.IsNullOrEmpty(web.text))
		{
			UserName = web.text;
			// Persisting the name means later `CheckUserName` calls skip this request.
			PlayerPrefs.SetString("ServerUserName", UserName);

            Debug.LogFormat("Server UserName = {0}", UserName);

			if (onSuccess != null)
			{
				onSuccess();
			}
		}
		else if (onError != null)
		{
			onError();
		}
	}

    /// <summary>
    /// Builds a PHP source file in which every line echoes one single-quoted fragment of an HTML
    /// table. The first header row spans 18 + 12 + 4 + 4 + 2 = 40 columns, matching the 40 column
    /// headers and the 40 cells written per level. Adding or removing a cell means changing all
    /// three places. Each resource has three columns in the order ReachedFirstWin, AllFirstWin,
    /// AllWithoutFirstWin, shown in orange, green and blue.
    /// </summary>
    public static string ConvertToHtml(AnalyticsAssistant.LevelContainer levels, AnalyticsAssistant.WorldContainer worlds, string creationDate)
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendLine("<?php");
        builder.AppendLine("echo '<table border=\"1\">';");
        builder.AppendLine("echo '   <caption>User Analytics</caption>';");
        builder.AppendLine("echo '   <tr>';");
        builder.AppendLine(string.Format("echo '    <td colspan=\"18\">Creation date {0}</td>';", creationDate));
        builder.AppendLine("echo '    <td colspan=\"12\"><font color=\"orange\">ResourcesReachedFirstWin</font>/<font color=\"green\">ResourcesAllFirstWin</font>/<font color=\"blue\">ResourcesAllWithoutFirstWin</font></td>';");
        builder.AppendLine("echo '    <td colspan=\"4\"></td>';");
        builder.AppendLine("echo '    <td colspan=\"4\">Bonuses</td>';");
        builder.AppendLine("echo '    <td colspan=\"2\">Estimation</td>';");
        builder.AppendLine("echo '   </tr>';");
        builder.AppendLine("echo '   <tr>';");
        builder.AppendLine("echo '    <td>Worlds</td>';");
        builder.AppendLine("echo '    <td>Pathes</td>';");
        builder.AppendLine("echo '    <td>LevelNumbers</td>';");
        builder.AppendLine("echo '    <td>Stages</td>';");
        builder.AppendLine("echo '    <td bgcolor=\"#8f8f8f\">RelaxMode</td>';");
        builder.AppendLine("echo '    <td bgcolor=\"#d6d6d6\">LimitMoves</td>';");
        builder.AppendLine("echo '    <td bgcolor=\"#d6d6d6\">MovesMade</td>';");
        builder.AppendLine("echo '    <td bgcolor=\"#d6d6d6\">ExtraMovesUsed</td>';");
        builder.AppendLine("echo '    <td bgcolor=\"#d6d6d6\">ExtraMovesBought</td>';");
        builder.AppendLine("echo '    <td bgcolor=\"#8f8f8f\">LimitTime</td>';");
        builder.AppendLine("echo '    <td bgcolor=\"#8f8f8f\">SpendTime</td>';");
        builder.AppendLine("echo '    <td bgcolor=\"#8f8f8f\">ExtraTimeUsed</td>';");
        builder.AppendLine("echo '    <td bgcolor=\"#8f8f8f\">ExtraTimeBought</td>';");
        builder.AppendLine("echo '    <td>SpendTimeMin</td>';");
        builder.AppendLine("echo '    <td>SpendTimeMax</td>';");
        builder.AppendLine("echo '    <td>FirstStarScore</td>';");
        builder.AppendLine("echo '    <td>SecondStarScore</td>';");
        builder.AppendLine("echo '    <td>ThirdStarScore</td>';");
        builder.AppendLine("echo '    <td><font color=\"orange\">score</font></td>';");
        builder.AppendLine("echo '    <td><font color=\"green\">score</font></td>';");
        builder.AppendLine("echo '    <td><font color=\"blue\">score</font></td>';");
        builder.AppendLine("echo '    <td><font color=\"orange\">wood</font></td>';");
        builder.AppendLine("echo '    <td><font color=\"green\">wood</font></td>';");
        builder.AppendLine("echo '    <td><font color=\"blue\">wood</font></td>';");
        builder.AppendLine("echo '    <td><font color=\"orange\">mana</font></td>';");
        builder.AppendLine("echo '    <td><font color=\"green\">mana</font></td>';");
        builder.AppendLine("echo '    <td><font color=\"blue\">mana</font></td>';");
        builder.AppendLine("echo '    <td><font color=\"orange\">gem</font></td>';");
        builder.AppendLine("echo '    <td><font color=\"green\">gem</font></td>';");
        builder.AppendLine("echo '    <td><font color=\"blue\">gem</font></td>';");
        builder.AppendLine("echo '    <td>WinCount</td>';");
        builder.AppendLine("echo '    <td>LosingCount</td>';");
        builder.AppendLine("echo '    <td>WinAttemt</td>';");
        builder.AppendLine("echo '    <td>Targets</td>';");
        builder.AppendLine("echo '    <td>UsedFirstWin</td>';");
        builder.AppendLine("echo '    <td>BoughtFirstWin</td>';");
        builder.AppendLine("echo '    <td>UsedAll</td>';");
        builder.AppendLine("echo '    <td>BoughtAll</td>';");
        builder.AppendLine("echo '    <td>Quality</td>';");
        builder.AppendLine("echo '    <td>Description</td>';");
        builder.AppendLine("echo '   </tr>';");

        // One table row per entry in the list returned by `levels`, in that list's order.
        var levelList = levels.GetFullLevelDataList();
        foreach (var item in levelList)
        {
            builder.AppendLine("echo '   <tr>';");
            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", item.World));
            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", item.Path));
            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", item.Number));
            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", item.Stage));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"#8f8f8f\">{0}</td>';", item.RelaxMode));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"#d6d6d6\">{0}</td>';", item.LimitationMoves));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"#d6d6d6\">{0}</td>';", item.MovesMade));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"#d6d6d6\">{0}</td>';", item.ExtraMovesUsed));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"#d6d6d6\">{0}</td>';", item.ExtraMovesBought));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"#8f8f8f\">{0}</td>';", item.LimitationTime));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"#8f8f8f\">{0}</td>';", item.SpendTime));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"#8f8f8f\">{0}</td>';", item.ExtraTimeUsed));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"#8f8f8f\">{0}</td>';", item.ExtraTimeBought));
            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", item.SpendTimeMin));
            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", item.SpendTimeMax));
            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", item.FirstStarScore));
            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", item.SecondStarScore));
            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", item.ThirdStarScore));
            // Resources appear in the order score, wood, mana, gem, matching the header columns.
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"yellow\">{0}</td>';", item.ResourcesReachedFirstWin["score"]));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"#9EFFB1\">{0}</td>';", item.ResourcesAllFirstWin["score"]));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"#9EECFF\">{0}</td>';", item.ResourcesAllWithoutFirstWin["score"]));

            builder.AppendLine(string.Format("echo '     <td bgcolor=\"yellow\">{0}</td>';", item.ResourcesReachedFirstWin["wood"]));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"#9EFFB1\">{0}</td>';", item.ResourcesAllFirstWin["wood"]));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"#9EECFF\">{0}</td>';", item.ResourcesAllWithoutFirstWin["wood"]));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"yellow\">{0}</td>';", item.ResourcesReachedFirstWin["mana"]));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"#9EFFB1\">{0}</td>';", item.ResourcesAllFirstWin["mana"]));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"#9EECFF\">{0}</td>';", item.ResourcesAllWithoutFirstWin["mana"]));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"yellow\">{0}</td>';", item.ResourcesReachedFirstWin["gem"] ));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"#9EFFB1\">{0}</td>';", item.ResourcesAllFirstWin["gem"] ));
            builder.AppendLine(string.Format("echo '     <td bgcolor=\"#9EECFF\">{0}</td>';", item.ResourcesAllWithoutFirstWin["gem"] ));
            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", item.WinCount));
            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", item.LosingCount));
            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", item.WinAttempt));

            // Reached target names are comma-joined into a single cell; an empty list gives an
            // empty cell.
            string str = string.Join(",", item.FieldTargets.ToArray());
            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", str));

            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", CreateHtmlTextFromKeyValue(item.BonusesUsedFirstWin)));

            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", CreateHtmlTextFromKeyValue(item.BonusesBoughtFirstWin)));

            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", CreateHtmlTextFromKeyValue(item.BonusesUsedAll)));

            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", CreateHtmlTextFromKeyValue(item.BonusesBoughtAll)));

            // Returns an empty string for a level with no estimation, so the Quality cell is
            // empty.
            str = GetLevelEstimationHtml(item.LevelEstimation);
            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", str));

            string desc = string.Empty;
            if (item.LevelEstimation != null && !string.IsNullOrEmpty(item.LevelEstimation.Description))
            {
                StringBuilder descBuilder = new StringBuilder();
                descBuilder.Append("<details>");
                descBuilder.Append("<summary>Expand</summary>");
                descBuilder.Append(item.LevelEstimation.Description);
                descBuilder.Append("</details>");
                desc = descBuilder.ToString();
            }
            // The description is escaped so that a quote or backslash in it cannot end the
            // surrounding PHP echo string early. A null estimation gives an empty cell.
            builder.AppendLine(string.Format("echo '     <td>{0}</td>';", item.LevelEstimation != null ? EscapePhpString(item.LevelEstimation.Description) : string.Empty));

            builder.AppendLine("echo '   </tr>';");
        }

        builder.AppendLine("echo '</table>';");
        builder.AppendLine("?>");
        return builder.ToString();
    }

    /// <summary>
    /// Backslashes are doubled before quotes are escaped, so the backslashes added for quotes are
    /// not doubled again: `don't` becomes `don\'t` and `a\b` becomes `a\\b`. Null and empty input
    /// come back unchanged.
    /// </summary>
    private static string EscapePhpString(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value;
        }
        return value.Replace("\\", "\\\\").Replace("'", "\\'");
    }

    /// <summary>
    /// Formats each inventory entry as "key(value)", for example "id(2)", then passes the list to
    /// the collapsing helper.
    /// </summary>
    private static string CreateHtmlTextFromKeyValue(InventoryContainer inv)
    {
        string[] innerList = inv.inventory.Select(x => string.Format("{0}({1})", x.Key, x.Value)).ToArray();
        return GetExpandebleHtmlList(innerList);
    }

    /// <summary>
    /// No items give an empty string and one item is returned as it is. Two or more are joined with
    /// `&lt;br&gt;` inside a collapsible `&lt;details&gt;` block labelled "Expand".
    /// </summary>
    private static string GetExpandebleHtmlList(string[] list)
	{
		if (list.Length == 0)
		{
			return string.Empty;
		}
		else if (list.Length == 1)
		{
			return list[0];
		}
		else
		{
			StringBuilder builder = new StringBuilder();
			builder.Append("<details>");
			builder.Append("<summary>Expand</summary>");
			builder.Append(string.Join("<br>", list));
			builder.Append("</details>");
			return builder.ToString();
		}
	}

	/// <summary>
	/// Checks the ten labels in a fixed order and comma-joins the colored names of those switched
	/// on. With only Liked and Hard on, the result is the Liked label followed by the Hard label.
	/// </summary>
	private static string GetLevelEstimationHtml(ServerLevelEstimateData data)
	{
		if (data == null)
		{
			return string.Empty;
		}

		List<string> list = new List<string>();

		if (data.Liked.IsOn)
		{
			list.Add(EstimationLabel(data.Liked));
		}
		if (data.Unliked.IsOn )
		{
			list.Add(EstimationLabel(data.Unliked));
		}
		if (data.Great.IsOn)
		{
			list.Add(EstimationLabel(data.Great));
		}
		if (data.Fine.IsOn)
		{
			list.Add(EstimationLabel(data.Fine));
		}
		if (data.Normal.IsOn)
		{
			list.Add(EstimationLabel(data.Normal));
		}
		if (data.Boring.IsOn)
		{
			list.Add(EstimationLabel(data.Boring));
		}
		if (data.Hard.IsOn)
		{
			list.Add(EstimationLabel(data.Hard));
		}
		if (data.Long.IsOn)
		{
			list.Add(EstimationLabel(data.Long));
		}
		if (data.Easy.IsOn)
		{
			list.Add(EstimationLabel(data.Easy));
		}
		if (data.Ugly.IsOn)
		{
			list.Add(EstimationLabel(data.Ugly));
		}

		return string.Join(",", list.ToArray());
	}

	/// <summary>
	/// Returns an empty string for a label that is off. The caller checks `IsOn` first, so no empty
	/// entries reach the comma-joined list.
	/// </summary>
	private static string EstimationLabel(EstimateLabelData labelData)
	{
		if (labelData.IsOn)
		{
			return string.Format("<font color=\"{0}\">{1}</font>", labelData.FontColor, labelData.Name);
		}
		else
		{
			return string.Empty;
		}
	}

	public static void SendDebugLog(string log)
	{
	}
}
