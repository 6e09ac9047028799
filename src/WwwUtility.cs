/*
 * Sends an HTTP request with Unity's WWW and repeats it up to MaxTries times, waiting
 * RetryDelaySeconds after each failure. The caller's callback inspects each response and returns
 * true to stop. Each overload differs only in how the WWW is built (plain GET, form, raw body,
 * body with headers), and each Job variant wraps the matching coroutine with Job.Make.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WwwUtility {
  /// <summary>
  /// ScoreService compares its own try counter to this value to spot the final attempt.
  /// </summary>
  public static readonly int MaxTries = 3;
  public static readonly float RetryDelaySeconds = 3f;
  
  /// <summary>
  /// The relative path is appended to a fixed server base address.
  /// </summary>
  public static string AddServerUrl(string str) {
    return "http://game-server.example/spellwords/" + str;
  }

  public static Job RepeatIfUnsucessfulJob(string url, System.Func<WWW, bool> func) {
    return Job.Make(RepeatIfUnsucessfulCoroutine(url, func));
  }

  public static Job RepeatIfUnsucessfulJob(string url, WWWForm form, System.Func<WWW, bool> func) {
    return Job.Make(RepeatIfUnsucessfulCoroutine(url, form, func));
  }

  public static Job RepeatIfUnsucessfulJob(string url, byte[] postData, System.Func<WWW, bool> func) {
    return Job.Make(RepeatIfUnsucessfulCoroutine(url, postData, func));
  }

  public static Job RepeatIfUnsucessfulJob(string url, byte[] postData, Dictionary<string, string> headers, System.Func<WWW, bool> func) {
    return Job.Make(RepeatIfUnsucessfulCoroutine(url, postData, headers, func));
  }

  public static IEnumerator RepeatIfUnsucessfulCoroutine(string url, System.Func<WWW, bool> func) {
    int numTries = 1;
    bool isSuccessful = false;
    // With three failures, tries 1 to 3 each run the callback and then wait 3s, and the loop ends
    // with numTries at 4.
    while (!isSuccessful && numTries <= MaxTries) {
      WWW www = new WWW(url);
      yield return www;
      isSuccessful = func(www);
      // Disposed right after the callback, so the callback must read text and error before
      // returning.
      www.Dispose();
      if (!isSuccessful && numTries <= MaxTries) {
        ++numTries;
        yield return new WaitForSeconds(RetryDelaySeconds);
      }
    }
  }

  public static IEnumerator RepeatIfUnsucessfulCoroutine(string url, WWWForm form, System.Func<WWW, bool> func) {
    int numTries = 1;
    bool isSuccessful = false;
    while (!isSuccessful && numTries <= MaxTries) {
      // Posts the form; the ScoreService upload and download both go through this overload.
      WWW www = new WWW(url, form);
      yield return www;
      isSuccessful = func (www);
      www.Dispose();
      if (!isSuccessful && numTries <= MaxTries) {
        ++numTries;
        yield return new WaitForSeconds(RetryDelaySeconds);
      }
    }
  }

  public static IEnumerator RepeatIfUnsucessfulCoroutine(string url, byte[] postData, System.Func<WWW, bool> func) {
    int numTries = 1;
    bool isSuccessful = false;
    while (!isSuccessful && numTries <= MaxTries) {
      // Posts the raw byte body with no form fields.
      WWW www = new WWW(url, postData);
      yield return www;
      isSuccessful = func (www);
      www.Dispose();
      if (!isSuccessful && numTries <= MaxTries) {
        ++numTries;
        yield return new WaitForSeconds(RetryDelaySeconds);
      }
    }
  }

  public static IEnumerator RepeatIfUnsucessfulCoroutine(string url, byte[] postData, Dictionary<string, string> headers, System.Func<WWW, bool> func) {
    int numTries = 1;
    bool isSuccessful = false;
    while (!isSuccessful && numTries <= MaxTries) {
      // Posts the raw body with the given request headers.
      WWW www = new WWW(url, postData, headers);
      yield return www;
      isSuccessful = func (www);
      www.Dispose();
      if (!isSuccessful && numTries <= MaxTries) {
        ++numTries;
        yield return new WaitForSeconds(RetryDelaySeconds);
      }
    }
  }
}
