/*
 * Quest manager that picks which quest config to run. It keeps the latest remote config and falls
 * back to a client config loaded from Resources when the remote one is missing or none of its
 * quests evaluate. resolveConfig runs at construction, on reconfigure, on startup and on refresh,
 * each time before quests are initialised or checked. The parse tests run each quest's expire,
 * completion and unlock checks against the current user state, catching and logging every failure.
 */
using System;
using gs.data;
using gs.di;
using gs.quest;
using System.Collections.Generic;

/// <summary>
/// A default quest manager that uses the client config data instead
/// of relying on getting data from GS to initialize. This avoids the
/// scenario where GS is down during startup, or the latest
/// GS config has a syntax / parse error, and prevents the client from being
/// able to complete any achievements.
/// </summary>
public class BulletproofQuestManager : DefaultQuestManager, Lifecycle, QuestManager
{
    /// <summary>
    /// Parsed client config, loaded on first need and cached; it stays null while loading or
    /// parsing fails, so the next call tries again.
    /// </summary>
    private IDictionary<string, object> _baseConfig;
    /// <summary>
    /// Latest remote config found in questsConfigData; kept while the fallback is in use.
    /// </summary>
    private IDictionary<string, object> _gsConfig;

    public BulletproofQuestManager(gs.system.SystemServices sys, gs.configuration.Configuration config, gs.state.StateManager stateManager, gs.expr.Parser parser, gs.async.AsyncOpManager asyncOpManager, gs.environment.Environment env)
        : base(sys, config, stateManager, parser, asyncOpManager, env)
    {
        // Resolving in the constructor means questsConfigData already holds one of the two configs
        // before any startup call.
        resolveConfig();
    }

    protected override void ReConfigureQuests(object sender, EventArgs e)
    {
        // The config is resolved before the base reconfigure runs, so the base works on whichever
        // config passed the test.
        resolveConfig();
        base.ReConfigureQuests(sender, e);
    }

    protected override void getFreshUserQuestState(object sender, EventArgs e)
    {
        // Fetching fresh user quest state is handled as a full startup here: resolve the config,
        // init the quests, then run the checks.
        this.OnStartup();
    }

    /// <summary>
    /// Must override as GS quests won't load otherwise.
    /// </summary>
    public void OnStartup()
    {
        base.OnStartup();
        resolveConfig();
        InitQuests();
        RunChecks();
    }

    public void RefreshQuestState()
    {
        resolveConfig();
        InitQuests();
        RunChecks();
    }

    public IDictionary<string, object> GetQuestConfig(string id)
    {
        try
        {
            IDictionary<string, object> dicReturnObj = null;
            if (id == null)
            {
                dicReturnObj = questsConfigData;
            }
            else
            {
                // The cast means each quest entry must be a Dictionary<string, object>.
                dicReturnObj = (Dictionary<string, object>)questsConfigData[id];
            }
            return dicReturnObj;
        }
        catch (Exception e)
        {
            logger.Warn("Error in reading quest config data - quest data possibly changed for quest: {0}", id, e);
            // Any failure in the lookup or cast is logged, and an empty dictionary is returned
            // instead of null.
            return new Dictionary<string, object>();
        }
    }

    private void resolveConfig()
    {
        // getGSConfig first records the current data as the remote config unless it is the base
        // config object, so a remote config is retested on every resolve, even while the fallback
        // is in use.
        questsConfigData = getGSConfig();

        // only check base config if the GS config is corrupt
        bool canParse = questsConfigData != null && testParseQuests();

        // If games service is down, we don't get quest state data.
        if (!canParse)
        {
            if (questsConfigData != null)
            {
                string info = "GS quest config cannot be parsed, using client base config.";
                Log.Info(this, info);
                logger.Info(info);
            }

            // If the base config also failed to load, questsConfigData ends up null.
            questsConfigData = getBaseConfig();
        }
    }

    private IDictionary<string, object> getBaseConfig()
    {
        if (_baseConfig == null)
        {
            UnityEngine.TextAsset baseConfig = UnityEngine.Resources.Load<UnityEngine.TextAsset>("Configs/QuestConfig");
            // A missing or empty resource leaves _baseConfig null without logging; only an
            // ArgumentException from parsing is caught here.
            if (baseConfig != null && !string.IsNullOrEmpty(baseConfig.text))
            {
                try
                {
                    _baseConfig = JSON.Parse<IDictionary<string, object>>(baseConfig.text);
                }
                catch (ArgumentException e)
                {
                    Log.Warning(this, string.Format("Error parsing base game config: {0} : {1}", baseConfig.text, e.ToString()));
                    logger.Warn("Error parsing base game config: {0} : {1}", baseConfig.text, e.ToString());
                }
            }
        }

        return _baseConfig;
    }

    private IDictionary<string, object> getGSConfig()
    {
        // Comparison is by reference: after a fallback questsConfigData is the base object, so
        // _gsConfig keeps the earlier remote config. For example, remote A fails, base B is
        // installed, and the next resolve still returns A for retesting.
        if (questsConfigData != null && questsConfigData != _baseConfig)
        {
            _gsConfig = questsConfigData;
        }

        return _gsConfig;
    }

    private bool testParseQuests()
    {
        // Tests run in the order expire, completion, unlock, and stop at the first one that fails.
        bool canParse = testExpireRequirements();

        if (canParse)
        {
            canParse = testCompletionRequirements();
        }

        if(canParse)
        {
            canParse = testUnlockRequirements();
        }

        return canParse;
    }

    private bool testUnlockRequirements()
    {
        // The result is true if at least one quest's unlock check does not throw; an empty config
        // gives false.
        bool cParse = false;
        foreach (var key in questsConfigData.Keys)
        {
            try
            {
                this.CheckUnlockedRequirements(key, UserState);
                cParse = true;
            }
            catch (Exception e)
            {
                Log.Warning(this, string.Format("Error checking unlock requirements check for quest: {0} : {1}", key, e.ToString()));
                logger.Warn("Error checking unlock requirements for quest: {0}", key, e);
            }
        }

        return cParse;
    }

    private bool testCompletionRequirements()
    {
        bool cParse = false;
        foreach (var key in questsConfigData.Keys)
        {
            // The completion state is fetched outside the try, so only the requirement evaluation
            // below is guarded.
            IDictionary<string, object> stateData = GetCompletionUState(key);

            try
            {
                // A quest counts as passing only if at least one of its completion requirements
                // evaluates; a quest without completion requirements does not count.
                if (checkCompletionRequirementParses(key, stateData))
                {
                    cParse = true;
                }
            }
            catch (Exception e)
            {
                Log.Warning(this, string.Format("Error checking completion requirements check for quest: {0} : {1}", key, e.ToString()));
                logger.Warn("Error checking completion requirements for quest: {0}", key, e);
            }
        }

        return cParse;
    }

    private bool testExpireRequirements()
    {
        // As with unlock checks, a single quest whose expire check does not throw is enough to
        // pass.
        bool cParse = false;
        foreach (var key in questsConfigData.Keys)
        {
            try
            {
                this.CheckExpireRequirements(key, UserState);
                cParse = true;
            }
            catch (Exception e)
            {
                Log.Warning(this, string.Format("Error checking expire requirements check for quest: {0} : {1}", key, e.ToString()));
                logger.Warn("Error checking expire requirements for quest: {0}", key, e);
            }
        }

        return cParse;
    }

    private bool checkCompletionRequirementParses(string id, IDictionary<string, object> stateData)
    {
        bool cParse = false;
        IDictionary<string, object> achievement = GetQuestConfig(id);
        IDictionary<string, object> requirements = Data.Opt(achievement, CompletionRequirementsStr, (IDictionary<string, object>)null);
        if (requirements != null)
        {
            foreach (KeyValuePair<string, object> p in requirements)
            {
                // Each requirement value must be a dictionary; a failed cast here is caught by the
                // caller's try, not the one below.
                IDictionary<string, object> req = (IDictionary<string, object>)p.Value;
                try
                {
                    // The state data passed in is used for the evaluation; a call that does not
                    // throw counts as parsing.
                    this.ParseAndEvalReq(req, stateData, null);
                    cParse = true;
                }
                catch (Exception e)
                {
                    Log.Warning(this, string.Format("Error checking completion requirement for quest: {0} : {1}", id, e.ToString()));
                    logger.Warn("Error checking completion requirement for quest: {0}", id, e);
                }
            }
        }

        return cParse;
    }
}
