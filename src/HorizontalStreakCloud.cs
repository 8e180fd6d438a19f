/*
 * Shows one icon per streak reward in a horizontal row and lays cloud panels behind them that
 * drift in looping circles. PopulateRewards fills the icons and records how many are used, then
 * calls SetupClouds. SetupClouds reads that count to put a start cloud on the first icon, an end
 * cloud on the last and a middle cloud on each icon after the first, collecting every panel's
 * child segments. OscilateClouds then gives those segments staggered circular tweens, and
 * OnDestroy cancels the tweens on this object and on every collected segment.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

    public class HorizontalStreakCloud : MonoBehaviour
    {
        public GameObject CloudsStart;
        public GameObject CloudsEnd;
        public GameObject CloudsMiddle;

        public Image[] Icons;

        /// <summary>
        /// Number of reward slots in use, capped at Icons.Length; it stays 0 until PopulateRewards
        /// runs with Icons assigned, and then SetupClouds places no clouds.
        /// </summary>
        private int _numRewards = 0;
        private AnimalStreakItem _parentPanel; 

        /// <summary>
        /// Amp is the radius of each segment's circular drift in local units, frequency is loops
        /// per second because one tween pass lasts 1/frequency seconds, and cascade delay is the
        /// phase offset added per segment, as a fraction of one loop.
        /// </summary>
        public float CloudOscilateAmp = 0.1f;
        public float CloudOscilateFrequency = 1f;
        public float CloudCascadeDelay = 0.1f;
        /// <summary>
        /// Filled by SetupClouds and read by OscilateClouds and OnDestroy; entries are only ever
        /// appended.
        /// </summary>
        private List<Transform> _cloudSegments = new List<Transform>();

    
        public void PopulateRewards(CountablePregameItem[] rewards)
        {
            if (Icons != null)
            {
                // Rewards beyond the icon count are dropped: 5 rewards with 3 icons gives
                // _numRewards 3, and only rewards 0 to 2 are shown.
                if (rewards.Length > Icons.Length)
                {
                    Log.Warning(typeof(AnimalStreakItem), "Warning: Number of Rewards is greater than available sprite icons. Extra rewards truncated");
                    _numRewards = Icons.Length;
                }
                else
                {
                    _numRewards = rewards.Length;
                }

                for (int i = 0; i < _numRewards; i++)
                {
                    if (rewards[i] != null)
                    {
                        string spriteName = PregameItemUtils.ToSpriteName(rewards[i].Item, rewards[i].Count, false);
                        // An empty sprite name leaves the icon as it was, so it only gets a cloud
                        // later if it was already active.
                        if (!string.IsNullOrEmpty(spriteName))
                        {
                            if (Icons[i] != null)
                            {
                                Icons[i].gameObject.name = rewards[i].Item.ToString();
                                Icons[i].gameObject.SetActive(true);
                                Icons[i].sprite = GameResourceManager.instance.LoadSprite(spriteName);
                            }
                        }
                    }
                }
            }

            // Runs even when Icons is null; SetupClouds then places nothing and only starts
            // oscillation for segments collected earlier.
            SetupClouds();
        }

        public void SetupClouds()
        {
         

            if (Icons != null)
            {
                for (int i = 0; i < _numRewards; i++)
                {
                    // Only active icons get clouds, so an icon left inactive in PopulateRewards
                    // leaves a gap in the row.
                    if (Icons[i] != null && Icons[i].gameObject.activeSelf)
                    {
                        // Position cloud segments
                        if (i == 0)
                        {
                            if (CloudsStart != null)
                            {
                                CloudsStart.transform.position = Icons[i].transform.position;
                                CloudsStart.SetActive(true);

                                // Add segments to sinusoid iterator list
                                foreach (Transform cloudSegment in CloudsStart.transform)
                                {
                                    _cloudSegments.Add(cloudSegment);
                                }
                            }
                            
                        }

                        // With a single reward, index 0 is also the last index, so the start and
                        // end clouds sit on the same icon and no middle cloud is used.
                        if (i == _numRewards - 1)
                        {
                            if (CloudsEnd != null)
                            {
                                CloudsEnd.transform.position = Icons[i].transform.position;
                                CloudsEnd.SetActive(true);

                                // Add segments to sinusoid iterator list
                                foreach (Transform cloudSegment in CloudsEnd.transform)
                                {
                                    _cloudSegments.Add(cloudSegment);
                                }
                            }
                        }

                        if (i > 0)
                        {
                            if (CloudsMiddle != null)
                            {
                                GameObject middleCloudPanel = CloudsMiddle;
                                
                                // Icon 1 uses the scene's own CloudsMiddle panel; icons from 2 on
                                // get a clone under the same parent, moved to the first sibling so
                                // it renders behind the existing panels. With 4 rewards, icon 1
                                // uses the original and icons 2 and 3 use clones.
                                if (i > 1)
                                {
                                    middleCloudPanel = Instantiate(CloudsMiddle, CloudsMiddle.transform.parent);
                                    middleCloudPanel.transform.SetAsFirstSibling();
                                }
                                middleCloudPanel.transform.position = Icons[i].transform.position;
                                middleCloudPanel.SetActive(true);

                                // Add segments to sinusoid iterator list
                                foreach (Transform cloudSegment in middleCloudPanel.transform)
                                {
                                    _cloudSegments.Add(cloudSegment);
                                }

                            }
                        }
                    }
                }

            }

            OscilateClouds(CloudCascadeDelay, CloudOscilateFrequency, CloudOscilateAmp);
        }

        public int GetNumRewards()
        {
            return _numRewards;
        }

        protected void OscilateClouds(float cascadeDelay, float frequency, float amp)
        {
            // Each non-null segment starts cascadeDelay further along its loop than the one
            // before: with 0.1 the first three segments start at phases 0, 0.1 and 0.2 of a cycle.
            float currentDelay = 0.0f;
            foreach (Transform child in _cloudSegments)
            {
                if (child != null)
                {
                    StartOscillation(child.gameObject, child.localPosition, currentDelay, frequency, amp);
                    currentDelay += cascadeDelay;
                }
            }
        }

        public void StartOscillation(GameObject cloudObject, Vector3 center, float delay, float frequency, float amp)
        {
            // A zero frequency would make the tween duration infinite, so no tween is started and
            // the segment stays where it is.
            if (frequency != 0.0f)
            {
                // Tweens a value from 0 to 1 over one period and repeats forever; the callback
                // turns it into a point on a circle of radius amp around the captured center and
                // keeps the current z. With amp 0.1, val 0 and delay 0.25, the angle is π/2, so
                // sin gives 1 and cos gives 0 and the segment sits at center plus (0.1, 0).
                LeanTween.value(cloudObject, 0.0f, 1.0f, 1.0f / frequency).setOnUpdate(
                    (float val) =>
                    {
                        // Stops the callback from touching a segment that is destroyed while its
                        // repeating tween still runs.
                        if (cloudObject != null)
                    {
                            Vector3 calcCenter = center;
                            float xVal = Mathf.Sin((val + delay) * Mathf.PI * 2) * amp;
                            float yVal = Mathf.Cos((val + delay) * Mathf.PI * 2) * amp;
                        calcCenter.x += xVal;
                        calcCenter.y += yVal;
                            cloudObject.transform.localPosition = new Vector3(calcCenter.x, calcCenter.y, cloudObject.transform.localPosition.z);
                        }
                    }).setRepeat(-1);
            }
        }

        public void OnDestroy()
        {
            // Each tween is registered on its segment's own object, so cancelling this object
            // alone would leave the segment tweens running.
            LeanTween.cancel(gameObject);
            foreach(Transform cloudSegment in _cloudSegments)
            {
                if(cloudSegment != null)
                { 
                    LeanTween.cancel(cloudSegment.gameObject);
                }
            }
        }
    }
