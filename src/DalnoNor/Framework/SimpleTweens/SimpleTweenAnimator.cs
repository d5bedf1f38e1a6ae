/*
 * Plays tween collections on RectTransforms under this object. Named entries from SimpleTweenAsset
 * assets go into a lookup. PlayAnimation binds each animation's ObjectPath to a RectTransform,
 * captures start values, takes the longest track as the duration and restarts the clock. Update
 * advances elapsed time, asks each track for its tween and progress, and writes position, scale, z
 * rotation and alpha built from the captured start values. At the end it applies the final pose,
 * resolves the pending PlayAnimationPromise promise and releases PlayAnimationEnum waiters, then
 * either restarts when Loop is set or stops and fires OnComplete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DalnoNor.Framework.SimpleTweens
{

    public class SimpleTweenAnimator : MonoBehaviour
    {
        [Serializable]
        public class AnimationEntry
        {
            public string Name;
            public SimpleTweenAsset AnimationAsset;
        }

        [SerializeField] AnimationEntry[] tweens;
        /// <summary>
        /// When false, start values are captured once per RectTransform and reused by later plays,
        /// except alpha, which is reread on each play after the first.
        /// </summary>
        [SerializeField] bool relativeToPlay;   // Should we read values when we start playing?
        Dictionary<string, SimpleTweenAnimationCollection> animationLookup;
        public string StartTweenName;
        public bool StartOnLoad = true;
        public bool Loop = true;

        public Dictionary<string, SimpleTweenAnimationCollection> AnimationLookup
        {
            get
            {
                // Builds the lookup on first access if Awake has not run yet.
                if (animationLookup == null)
                {
                    RebuildTweenLookup();
                }

                return animationLookup;
            }
        }

        public SimpleTweenAsset GetFirstAnimation()
        {
            // Returns null when no entries are set.
            if (tweens.Length == 0)
            {
                return null;
            }

            return tweens[0].AnimationAsset;
        }

        public ByteSheep.Events.QuickEvent OnComplete;

        SimpleTweenAnimationCollection currentAnimations;
        bool isPlaying;

        public bool IsPlaying
        {
            get
            {
                return isPlaying;
            }
        }

        void Awake()
        {
            RebuildTweenLookup();
        }

        void Start()
        {
            if(StartOnLoad)
            {
                PlayAnimationByName(StartTweenName);
            }
        }

        SimpleTweenAnimationCollection GetAnimationByName(string name)
        {
            SimpleTweenAnimationCollection animation = null;
            AnimationLookup.TryGetValue(name, out animation);
            return animation;
        }

        /// <summary>
        /// Reuses the dictionary when present. Names must be unique, since Dictionary.Add throws on
        /// a repeated name.
        /// </summary>
        void RebuildTweenLookup()
        {
            if (animationLookup == null)
            {
                animationLookup = new Dictionary<string, SimpleTweenAnimationCollection>();
            }
            else
            {
                animationLookup.Clear();
            }

            for (int i = 0; i<tweens.Length; i++)
            {
                animationLookup.Add(tweens[i].Name, tweens[i].AnimationAsset.Animations);
            }
        }

        public void PlayAnimationByName(string name)
        {
            SimpleTweenAnimationCollection anim = GetAnimationByName( name);
            if (anim == null)
            {
                Debug.LogError("Could not find animation: " + name, gameObject);
                return;
            }

            PlayAnimation(anim);
        }

        SimplePromise currentPromise;

        /// <summary>
        /// Returns a promise that resolves when this play reaches its end. A promise still pending
        /// from an earlier call is replaced and then never resolves, as the warning says.
        /// </summary>
        public SimplePromise PlayAnimationPromise(SimpleTweenAnimationCollection anims)
        {
            if (currentPromise != null && currentPromise.CurrentState == SimplePromise.SimplePromiseState.Pending)
            {
                Debug.LogWarning("Animator has a current pending promise, this will be overriden and will not complete");
            }
            currentPromise = new SimplePromise();

            PlayAnimation(anims);

            return currentPromise;
        }

        /// <summary>
        /// One flag is shared by all waiting enumerators, so reaching the end of any play releases
        /// every one of them.
        /// </summary>
        bool enumeratorPending;
        /// <summary>
        /// Also returns on the first end when Loop is set, even though playback continues.
        /// </summary>
        public System.Collections.IEnumerator PlayAnimationEnum(SimpleTweenAnimationCollection anims)
        {
            PlayAnimation(anims);

            enumeratorPending = true;
            while (enumeratorPending)
            {
                yield return null;
            }
        }

        public class AnimationCacheData
        {
            public bool Valid;

            public RectTransform Target;
            public Vector2 StartPosition;
            public Vector2 StartScale;
            public float StartRotation;
            public float StartAlpha;
        }

        /// <summary>
        /// Indexed in parallel with currentAnimations.Animations; entries for missing paths stay
        /// null and are skipped.
        /// </summary>
        AnimationCacheData[] animationObjectBinding;
        Dictionary<RectTransform, AnimationCacheData> startValues = new Dictionary<RectTransform, AnimationCacheData>();
        
        /// <summary>
        /// Rebuilt on each play with one slot per animation. An empty ObjectPath targets this
        /// object itself; otherwise transform.Find resolves the path below it. A missing or
        /// non-RectTransform target logs an error and leaves its slot null.
        /// </summary>
        void UpdateObjectCache()
        {
            animationObjectBinding = new AnimationCacheData[currentAnimations.Animations.Count];

            for (int i = 0; i < currentAnimations.Animations.Count; i++)
            {
                SimpleTweenAnimation anim = currentAnimations.Animations[i];

                RectTransform rt = null;
                if (string.IsNullOrEmpty( anim.ObjectPath))
                {
                    rt = (transform as RectTransform);
                }
                else
                {
                    rt = (transform.Find(anim.ObjectPath) as RectTransform);
                }

                if (rt == null)
                {
                    Debug.LogError("Could not find object at path: " + anim.ObjectPath);
                    continue;
                }

                // With relativeToPlay set, or for a target not seen before, fresh start values are
                // read and stored in startValues. Otherwise the TryGetValue out writes the earlier
                // cached entry straight into the slot.
                if (relativeToPlay || !startValues.TryGetValue(rt, out animationObjectBinding[i]))
                    animationObjectBinding[i] = startValues[rt] = new AnimationCacheData { Valid = true, Target = rt, StartPosition = rt.anchoredPosition, StartScale = rt.localScale, StartRotation = rt.localEulerAngles.z, StartAlpha= GetAlpha(rt)};
            }
        }
        
        /// <summary>
        /// Rereads only alpha on the bound entries. These may be shared cache entries, so this
        /// changes the stored alpha for later plays too.
        /// </summary>
        void UpdateObjectAlphaCache()
        {
            foreach (AnimationCacheData cacheData in animationObjectBinding)
            {
                if (cacheData != null)
                    cacheData.StartAlpha = GetAlpha(cacheData.Target);
            }
        }

        public void PlayAnimation(SimpleTweenAnimationCollection anims)
        {
            currentAnimations = anims;

            if (animationObjectBinding == null || relativeToPlay)
            {
                UpdateObjectCache();
            }
            else
            {
                // Each collection finds its own targets; a target keeps the start values first
                // captured for it.
                UpdateObjectCache();
                UpdateObjectAlphaCache();
            }

            // totalDuration is the longest track and elapsedTime restarts at 0, so a new call
            // interrupts whatever was playing.
            totalDuration = 0;

            for (int i = 0; i < anims.Animations.Count; i++)
            {
                totalDuration = Mathf.Max(totalDuration, anims.Animations[i].AnimationTack.TotalDuration);
            }

            isPlaying = true;
            elapsedTime = 0;
        }

        /// <summary>
        /// Only stops Update; elapsedTime and the targets keep their values until Resume.
        /// </summary>
        public void Pause()
        {
            isPlaying = false;
        }

        public void Resume()
        {
            isPlaying = true;
        }


        /// <summary>
        /// CanvasGroup takes priority over Image, and with neither present the alpha reads as 0.
        /// </summary>
        float GetAlpha(Transform trans)
        {
            CanvasGroup group = trans.GetComponent<CanvasGroup>();
            if (group != null)
            {
                return group.alpha;
            }

            Image img = trans.GetComponent<Image>();
            if (img != null)
            {
                return img.color.a;
            }

            return 0;
        }

        /// <summary>
        /// Unlike GetAlpha, this writes to both a CanvasGroup and an Image when the object has
        /// both.
        /// </summary>
        void SetAlpha(Transform trans, float alpha)
        {
            CanvasGroup group = trans.GetComponent<CanvasGroup>();
            if (group != null)
            {
                group.alpha = alpha;
            }

            Image img = trans.GetComponent<Image>();
            if (img != null)
            {
                Color col = img.color;
                col.a = alpha;
                img.color = col;
                return;
            }

        }

        /// <summary>
        /// Every track is sampled at the same time. A track shorter than the collection keeps
        /// returning its last tween at delta 1, so it holds its end pose.
        /// </summary>
        void UpdateObjectsToElapseTime(float time)
        {
            for (int i = 0; i < currentAnimations.Animations.Count; i++)
            {
                SimpleTweenAnimation anim = currentAnimations.Animations[i];

                float delta;
                SimpleTweenData data = anim.AnimationTack.GetTweenAtTime(time,out delta);


                if (animationObjectBinding[i] != null)
                    UpdateObject(animationObjectBinding[i], delta, data);
            }
        }
        
        float elapsedTime;
        float totalDuration;

        void Update()
        {
            if (!IsPlaying)
            {
                return;
            }

            elapsedTime += Time.deltaTime;

            // Elapsed time is clamped so the final pose is exact. Example: with totalDuration 2
            // and elapsedTime going from 1.9 to 2.2, the clamp sets 2 and a loop then subtracts 2,
            // so the new cycle starts at 0 and the 0.2 past the end is not carried. With a zero
            // total, such as an empty collection, this branch runs every frame.
            if (elapsedTime >= totalDuration)
            {
                elapsedTime = totalDuration;
                UpdateObjectsToElapseTime(totalDuration);

                if (currentPromise != null)
                {
                    // Cleared after resolving, since Resolve on a settled promise throws and a
                    // looping animation reaches this branch every cycle.
                    currentPromise.Resolve();
                    currentPromise = null;
                }

                enumeratorPending = false;

                if (Loop)
                {
                    elapsedTime -= totalDuration;
                    return;
                }
                else
                {
                    isPlaying = false;
                    OnComplete.Invoke();
                }
            }
            else
            {
                UpdateObjectsToElapseTime(elapsedTime);
            }
        }

        /// <summary>
        /// Each property is written only when its tween is Active, so an inactive one leaves
        /// whatever other code set.
        /// </summary>
        void UpdateObject(AnimationCacheData objCache, float delta, SimpleTweenData tween)
        {
            if (tween.PositionTween.Active)
            {
                objCache.Target.anchoredPosition = tween.PositionTween.Sample(delta, objCache.StartPosition);
            }

            if (tween.ScaleTween.Active)
            {
                objCache.Target.localScale = tween.ScaleTween.Sample(delta, objCache.StartScale);
            }

            if (tween.RotationTween.Active)
            {
                // Only z is tweened; the current x and y Euler angles are kept.
                Vector3 rot = objCache.Target.localRotation.eulerAngles;
                rot.z = tween.RotationTween.Sample(delta, objCache.StartRotation);
                objCache.Target.localRotation = Quaternion.Euler(rot);
            }

            if (tween.AlphaTween.Active)
            {
                SetAlpha(objCache.Target, tween.AlphaTween.Sample(delta, objCache.StartAlpha));
            }
        }

        /// <summary>
        /// Uses the same path rule as UpdateObjectCache: an empty path is this object, otherwise a
        /// RectTransform found below it, or null.
        /// </summary>
        RectTransform GetTransformFromPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return (transform as RectTransform);
            }

            return (transform.Find(path) as RectTransform);
        }
    }
}
