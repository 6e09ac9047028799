/*
 * Runs a freeze power-up that pauses the game clock when it is about to run out, with strength set
 * by the player's lab upgrade level. The constructor picks duration, time bonus and tile-request
 * chance from that level, then starts jobs that build the overlay, fill a pool for the bonus
 * popups, and watch the clock. When the watcher fires, Trigger spends a charge and starts a pause
 * job. That job shows the overlay, counts down its own timer, and listens for board changes. Long
 * chains lengthen the pause, and multiplier tiles may be queued to come back at the same board
 * position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PowerUpFreeze : PowerUpBase
{
    SecuredInt _level = 1;
    SecuredFloat _timeLeft = 0;
    SecuredFloat _timeBonusAmt = 0f;
    SecuredInt _percentageChanceToTrigger;

    GameObject _screenOverlayPrefab;
    GameObject _timeExtensionPrefab;
    GameObject _screenOverlayObject;
    /// <summary>
    /// Non-null only while a pause job is running; IsRunning reports this.
    /// </summary>
    Job _pauseJob;

    /// <summary>
    /// Shared with TileBoardController; maps a board position to the multiplier requested for the
    /// next tile placed there. Set only at level 2 or higher.
    /// </summary>
    Dictionary<PointInt, int> _nextTileSpecialRequest;
    UnityRandom _rand;

    /// <summary>
    /// Start point of each bonus popup; it then moves 100 units up from here over the tween
    /// duration.
    /// </summary>
    static Vector3 timeExtensionPosition = new Vector3(540, 150, -20);
    static float timeExtensionTweenDuration = 2f;


    public PowerUpFreeze()
    {
        var userData = UserDataManager.Instance.Data;
        // The level picks each tier below; for example, level 6 gives a 15% request chance, 13
        // seconds of freeze and a 0.75 second bonus.
        userData.NewLabUpgrades.TryGetValue(LabUpgradesEnum.FreezeLvlUpgrade, out _level);

        if(_level >= 2)
        {
            _nextTileSpecialRequest = TileBoardController.Instance.NextTileSpecialRequest;
            _rand = new UnityRandom(GameManager.Instance.RandomSeed);
        }

        if(_level >= 8)
        {
            _percentageChanceToTrigger = 20;
        }
        else if(_level >= 5)
        {
            _percentageChanceToTrigger = 15;
        }
        else if(_level >= 2)
        {
            _percentageChanceToTrigger = 10;
        }

        if(_level >= 10)
        {
            _timeLeft = 20;
        }
        else if(_level >= 7)
        {
            _timeLeft = 16;
        }
        else if(_level >= 4)
        {
            _timeLeft = 13;
        }
        else
        {
            _timeLeft = 10;
        }

        if(_level >= 9)
        {
            _timeBonusAmt = 1;
        }
        else if(_level >= 6)
        {
            _timeBonusAmt = 0.75f;
        }
        else if(_level >= 3)
        {
            _timeBonusAmt = 0.5f;
        }

        // Both creation coroutines wait until their prefab field is set, so later code can rely on
        // the overlay and pool existing.
        _screenOverlayPrefab = Resources.Load("PowerUps/Freeze/ScreenOverlay") as GameObject;
        Job.Make(CreateScreenOverlayObjectWhenResourceLoadedCoroutine());

        if (_timeBonusAmt > 0)
        {
            _timeExtensionPrefab = Resources.Load("PowerUps/Freeze/FreezeExtension") as GameObject;
            Job.Make(CreateTimeExtensionObjectsWhenResourceLoadedCoroutine());
        }

        Job.Make(TriggerWhenTimeIs1SecLeft());
    }

    IEnumerator CreateScreenOverlayObjectWhenResourceLoadedCoroutine()
    {
        while(_screenOverlayPrefab == null)
        {
            yield return null;
        }

        _screenOverlayObject = Object.Instantiate(_screenOverlayPrefab, Vector3.zero, Quaternion.identity);
        // Kept inactive until a pause starts; IsResourcesLoaded reports true once this object
        // exists.
        _screenOverlayObject.SetActive(false);
    }

    IEnumerator CreateTimeExtensionObjectsWhenResourceLoadedCoroutine()
    {
        while (_timeExtensionPrefab == null)
        {
            yield return null;
        }

        // Five pooled popups are enough for several bonuses to show at the same time.
        ObjectPoolManager.CreatePool(_timeExtensionPrefab, 5);
        yield break;
    }

    IEnumerator TriggerWhenTimeIs1SecLeft()
    {
        var wait = new WaitForSeconds(1f);
        var powerUps = PowerUpsController.Instance.PowerUps;

        while(_numChargesLeft > 0)
        {
            // Polling once per second against a 2-second threshold means the check runs at least
            // once before the clock drops much below 1 second. While this freeze runs, the clock is
            // paused below 2 seconds, so it waits for its own run to end too.
            if(TimeController.Instance.GameTimeLeftUnChecked < 2f && !IsRunning())
            {
                //trigger power up only if all other freeze power up are not running
                //if some freeze power up that is not this is running, we will wait until it is done
                var shouldTrigger = true;
                // Looks for any other freeze power-up in the shared list that is mid-pause, so two
                // charges never stack.
                for (int i = 0; i < powerUps.Length; i++)
                {
                    if(powerUps[i] != this && powerUps[i] is PowerUpFreeze)
                    {
                        if(powerUps[i].IsRunning())
                        {
                            shouldTrigger = false;
                            break;
                        }
                    }
                }

                //there is no running freeze power up besides this one
                if(shouldTrigger)
                {
                    // Adds a little more than one frame's time to the clock before pausing, so it
                    // does not reach zero during the switch.
                    TimeController.Instance.AddTime(Time.deltaTime + float.Epsilon);
                    Trigger();
                    // The charge count has just dropped, so the panel is refreshed to match.
                    PowerUpsController.Instance.UpdateUIPanel();
                }
            }

            yield return wait;
        }
    }

    public override bool IsResourcesLoaded()
    {
        return _screenOverlayObject != null;
    }

    public override bool IsRunning()
    {
        return _pauseJob != null;
    }

    public override void Trigger()
    {
        // A charge is spent before the job starts, so the watcher loop stops once this was the
        // last charge.
        --_numChargesLeft;
        _pauseJob = Job.Make(PauseTimeJobCoroutine());
    }

    IEnumerator PauseTimeJobCoroutine()
    {
        // Kept so the next charge lasts the full duration again.
        float duration = _timeLeft;
        AudioController.Instance.PlayAudioClip(PowerUpsEnum.Freeze);
        // The clock stays paused until the fade-out below finishes.
        TimeController.Instance.PauseCountDown(true);

        _screenOverlayObject.SetActive(true);
        var overlay = _screenOverlayObject.GetComponentInChildren<tk2dBaseSprite>();
        var particle = _screenOverlayObject.GetComponentInChildren<ParticleSystem>();

        if (_level >= 2)
        {
            // Subscribed only from level 2 up, which is also when the random source and request
            // map exist. The handler therefore never sees them null.
            TileBoardController.Instance.OnTileBoardModified += HandleTileBoardControllerInstanceOnTileBoardModified;
        }

        var overlayColor = overlay.color;
        // The overlay starts transparent and fades up to 0.353 alpha over one second.
        overlay.color = new Color(overlayColor.r, overlayColor.g, overlayColor.b, 0);

        Go.to(overlay, 1f, new TweenConfig()
            .addTweenProperty(new SolvaraGoKitTk2dBaseSpriteColorTweenProperty(new Color(overlayColor.r, overlayColor.g, overlayColor.b, 0.353f)))
            );        
        while (_timeLeft > 1f)
        {
            // Time spent with the game paused (time scale 0) is not taken from the freeze.
            if(Time.timeScale > 0f)
            {
                // Bonuses added by the board handler raise this during the loop. With 13 seconds
                // and one 0.75 second bonus, the loop runs about 12.75 seconds before the last
                // second of fade.
                _timeLeft -= Time.deltaTime;
            }
            yield return null;
        }

        //power up is about to over
        particle.Stop();
        Go.to(overlay, 1f, new TweenConfig()
            .addTweenProperty(new SolvaraGoKitTk2dBaseSpriteColorTweenProperty(new Color(overlayColor.r, overlayColor.g, overlayColor.b, 0)))
            );
        
        tk2dUIAudioManager.Instance.Stop();
        yield return new WaitForSeconds(1);

        // Resumes the clock and stops bonuses after the fade. Removing the handler is harmless
        // below level 2, where it was never added.
        TimeController.Instance.PauseCountDown(false);
        TileBoardController.Instance.OnTileBoardModified -= HandleTileBoardControllerInstanceOnTileBoardModified;
        _timeLeft = duration;

        // Cleared before the overlay is hidden, so another charge may start during this final
        // second.
        _pauseJob = null;

        yield return new WaitForSeconds(1);
        // Hidden a second after the fade-out, once it is fully transparent.
        _screenOverlayObject.SetActive(false);
    }

    void HandleTileBoardControllerInstanceOnTileBoardModified(WordTileObject[] connectedTiles, WordTileObject[] additionalTilesTriggered)
    {
        // Only chains of four or more tiles earn a bonus, and only from level 3 up. Level 9 adds 1
        // second and shows "+1s"; level 3 adds 0.5 and shows "+0.5s".
        if(_level >= 3 && connectedTiles.Length > 3)
        {
            _timeLeft += _timeBonusAmt;
            var go = ObjectPoolManager.InstantiateGO(_timeExtensionPrefab, timeExtensionPosition, Quaternion.identity);
            var label = go.GetComponentInChildren<tk2dTextMesh>();
            label.text = "+" + _timeBonusAmt.ToString("0.#") + "s";
            label.Commit();

            var flow = new TweenFlow();
            flow.insert(0, Go.to(go.transform, timeExtensionTweenDuration, new TweenConfig()
                .localPosition(new Vector3(0, 100, 0), true)
                .setEaseType(EaseType.QuadOut) ));
            // The popup fades in over the first 30% of the tween (0.6 s) and fades out over the
            // remaining 1.4 s, while it rises.
            flow.insert(0, SolvaraGoKit.TweenTk2dInstancesAlphaRecursively(go, timeExtensionTweenDuration * 0.3f, 0, 1, null, 0, true));
            flow.insert(timeExtensionTweenDuration * 0.3f, SolvaraGoKit.TweenTk2dInstancesAlphaRecursively(go, timeExtensionTweenDuration * 0.7f, 0, -1, null, 0, true));
            
            flow.setOnCompleteHandler((AbstractTween obj)=>{
                // Returned to the pool rather than destroyed, so the five pooled objects are
                // reused.
                ObjectPoolManager.RecycleToPool(go);    
            });
            
            flow.play();
        }

        //tile that is a number should be rearranged to next pos if it is settled or triggered
        for (int i = 0; i < connectedTiles.Length; ++i)
        {
            // Only tiles with a multiplier above 1 can be requested again.
            if(connectedTiles[i].Multiplier <= 1)
            {
                continue;
            }

            // A roll above the chance skips the tile; at level 2 only rolls of 10 or below go on.
            if(_rand.Range(0, 101) > _percentageChanceToTrigger)
            {
                continue;
            }

            var pos = connectedTiles[i].TileBoardSettledPosition;
            if (!_nextTileSpecialRequest.ContainsKey(pos))
            {
                _nextTileSpecialRequest.Add(pos, connectedTiles[i].Multiplier);
            }
            else
            {
                // When a position is already requested, the larger multiplier wins; a 2 already
                // there and a new 3 leaves 3.
                _nextTileSpecialRequest[pos] = Mathf.Max(connectedTiles[i].Multiplier, _nextTileSpecialRequest[pos]);
            }
        }

        // Triggered extra tiles follow the same roll and request rules as the connected chain.
        for (int i = 0; i < additionalTilesTriggered.Length; ++i)
        {
            if (additionalTilesTriggered[i].Multiplier <= 1)
            {
                continue;
            }

            if (_rand.Range(0, 101) > _percentageChanceToTrigger)
            {
                continue;
            }

            var pos = additionalTilesTriggered[i].TileBoardSettledPosition;
            if (!_nextTileSpecialRequest.ContainsKey(pos))
            {
                _nextTileSpecialRequest.Add(pos, additionalTilesTriggered[i].Multiplier);
            }
            else
            {
                _nextTileSpecialRequest[pos] = Mathf.Max(additionalTilesTriggered[i].Multiplier, _nextTileSpecialRequest[pos]);
            }
        }
    }
}
