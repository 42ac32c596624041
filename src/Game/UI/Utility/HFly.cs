/*
 * Animates sprites, or a given object, flying across a UI canvas with DOTween. Both Apply
 * overloads first convert speed and scatter radius from canvas pixels to world units using
 * GetPixelsToUnits. Each flyer then follows the same sequence: it appears near a random point
 * around the start, flies along a curved or straight path to a random point around the end, and is
 * destroyed. Every sequence is tagged with one shared target object, so KillSequences stops them
 * all together. GetNumParticles chooses how many sprites to show for a currency amount.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Utility
{
    /// <summary>
    /// FlyData is a struct, so SetScale calls inside Apply change only Apply's copies and never the
    /// caller's values.
    /// </summary>
    public struct FlyData
    {
        internal float Scale;
        internal Vector3 Position;
        /// <summary>
        /// Radius is given in canvas pixels and becomes world units only after SetScale.
        /// </summary>
        internal float Radius;

        public FlyData(float scale, Vector3 position, float radius = 0f)
        {
            Scale = scale;
            Position = position;
            Radius = radius;
        }

        /// <summary>
        /// Takes pixels per unit and converts only Radius: a radius of 50 with 192 pixels per unit
        /// becomes about 0.26. Scale and Position are left untouched.
        /// </summary>
        public void SetScale(float scale)
        {
            Radius = Radius / scale;
        }
    }
    

    public class FlyUtility
    {
        public const float WAIT_TIME = 0.1f;
        public const float WAIT_FULL_MAX_TIME = 1.2f;
        public const float SHOW_TIME = 0.5f;
        public const float MIN_FLY_TIME = 0.3f;
        public const int MIN_CURRENCY_COUNT = 4;
        public const int MID_CURRENCY_COUNT = 7;
        public const int MAX_CURRENCY_COUNT = 11;
        public const int GIGA_CURRENCY_COUNT = 20;

        /// <summary>
        /// Divides the reference height by the camera's full view height, which is twice
        /// orthographicSize. For example, 1920 / 5 / 2 gives 192 pixels per unit. The canvas needs
        /// a CanvasScaler and the scene needs a main camera.
        /// </summary>
        public static float GetPixelsToUnits(Canvas canvas)
        {
            CanvasScaler scaler = canvas.GetComponent<CanvasScaler>();
            return (scaler.referenceResolution.y / Camera.main.orthographicSize) / 2;
        }

        /// <summary>
        /// Maps an amount to a sprite count: up to 100 gives 4, up to 1000 gives 7, up to 10000
        /// gives 11, and above 100000 gives 20. For example, 500 gives 7.
        /// </summary>
        public static int GetNumParticles(float count)
        {
            if (count < MIN_CURRENCY_COUNT)
            {
                return MIN_CURRENCY_COUNT;
            }

            if (count <= 100)
            {
                return MIN_CURRENCY_COUNT;
            }

            if (count <= 1000)
            {
                return MID_CURRENCY_COUNT;
            }

            if (count <= 10000)
            {
                return MAX_CURRENCY_COUNT;
            }

            if (count > 100000)
            {
                return GIGA_CURRENCY_COUNT;
            }

            return MIN_CURRENCY_COUNT;
        }
        /// <summary>
        /// This shared tween target tags every sequence from both overloads, including the delayed
        /// callbacks, which is what lets KillSequences find them all.
        /// </summary>
        private static object _idFlyObjects = new object();
        
        public static void Apply(Canvas canvas, Sprite sprite, float speed, int count, FlyData start, FlyData end, Action firstEnterCallback = null, bool curve = true)
        {
            float pixelsToUnits = GetPixelsToUnits(canvas);
            speed /= pixelsToUnits;
            start.SetScale(pixelsToUnits);
            end.SetScale(pixelsToUnits);
            // Flight time is the centre-to-centre distance divided by speed, with a floor of 0.3
            // s. For example, 3 units at 960 px/s with 192 px/unit is 5 units/s, giving 0.6 s, and
            // a zero distance still animates for 0.3 s.
            var flyDuring = Mathf.Max(MIN_FLY_TIME, Vector3.Distance(start.Position, end.Position) / speed);
            // Staggering is capped at 1.2 s in total: 20 sprites give 1.2 s, so sprite i waits
            // 0.06·i seconds.
            var waitDuring = Mathf.Min(WAIT_TIME * count, WAIT_FULL_MAX_TIME);

            for (int i = 0; i < count; i++)
            {
                var startPosition = start.Position + UnityEngine.Random.onUnitSphere * start.Radius;
                // z is reset to 0 to keep the flyer in the canvas plane. Dropping z from a point
                // on the unit sphere leaves an offset of at most Radius.
                startPosition.z = 0f;

                var endPosition = end.Position + UnityEngine.Random.onUnitSphere * end.Radius;
                endPosition.z = 0f;

                // The midpoint is jittered by up to 20% of the start-to-end distance, so each
                // sprite follows a slightly different curve.
                var mediumPosition = (endPosition + startPosition) * 0.5f + UnityEngine.Random.insideUnitSphere * (endPosition - startPosition).magnitude * 0.2f;
                var wayPoints = new[] { mediumPosition, endPosition };

                var go = new GameObject("Fly");
                var rawImage = go.AddComponent<Image>();
                rawImage.sprite = sprite;
                go.transform.localScale = new Vector3(start.Scale, start.Scale, start.Scale);
                go.transform.position = start.Position;
                // Passing true keeps the world position that was just set, instead of
                // reinterpreting it relative to the canvas.
                go.transform.SetParent(canvas.transform, true);
                var colorBegin = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                var colorEnd = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                var scaleBegin = new Vector3(start.Scale, start.Scale, start.Scale);
                var scaleEnd = new Vector3(end.Scale, end.Scale, end.Scale);
                // Starting from zero scale and zero alpha overrides the earlier scale, so the show
                // phase grows and fades each sprite in from nothing.
                go.transform.localScale = Vector3.zero;
                rawImage.color = colorBegin;
                var wait = (waitDuring / count) * i;

                // After its stagger wait, each sprite fades in, grows to the start scale with
                // overshoot, and slides to its scattered start point, all over 0.5 s.
                var sequence = DOTween.Sequence()
                    .PrependInterval(wait)
                    .Append(rawImage.DOColor(colorEnd, SHOW_TIME))
                    .Join(go.transform.DOScale(scaleBegin, SHOW_TIME).SetEase(Ease.OutBack))
                    .Join(go.transform.DOMove(startPosition, SHOW_TIME).SetEase(Ease.InOutQuint));

                Tween curveTween;
                if (curve)
                {
                    curveTween = go.transform.DOPath(wayPoints, flyDuring, PathType.CatmullRom, PathMode.TopDown2D, 10, Color.cyan).SetEase(Ease.InOutQuart);
                }
                else
                {
                    curveTween = go.transform.DOMove(endPosition, flyDuring, false).SetEase(Ease.InOutQuart);
                }

                // Flight and scaling to the end scale run together; the destroy step then removes
                // the sprite this loop created.
                sequence.Append(curveTween)
                        .Join(go.transform.DOScale(scaleEnd, flyDuring).SetEase(Ease.InBack))
                        .AppendCallback(() =>
                            {
                                UnityEngine.Object.Destroy(go);
                            })
                        .SetTarget(_idFlyObjects);
            }

            // This runs as a separate sequence with no stagger, so after SHOW_TIME + flyDuring it
            // fires when the first sprite (i = 0) lands.
            if (firstEnterCallback != null)
            {
                var lastSequence = DOTween.Sequence()
                    .AppendInterval(SHOW_TIME + flyDuring)
                    .AppendCallback(() =>
                        {
                            firstEnterCallback();
                        })
                    .SetTarget(_idFlyObjects);
            }
        }

        /// <summary>
        /// Flies a caller-supplied object instead of new sprites and destroys that object on
        /// arrival. It uses a fixed 0.1 s wait, no fade, and linear easing on the curved path.
        /// </summary>
        public static void Apply(Canvas canvas, GameObject obj, float speed, FlyData start, FlyData end, Action callback = null, bool curve = true)
        {
            float pixelsToUnits = GetPixelsToUnits(canvas);
            speed /= pixelsToUnits;
            start.SetScale(pixelsToUnits);
            end.SetScale(pixelsToUnits);
            var flyDuring = Mathf.Max(MIN_FLY_TIME, Vector3.Distance(start.Position, end.Position) / speed);
            // Taking the minimum of two constants always gives 0.1 s here.
            var waitDuring = Mathf.Min(WAIT_TIME, WAIT_FULL_MAX_TIME);
            
                var startPosition = start.Position + UnityEngine.Random.onUnitSphere * start.Radius;
                startPosition.z = 0f;

                var endPosition = end.Position + UnityEngine.Random.onUnitSphere * end.Radius;
                endPosition.z = 0f;

                var mediumPosition = (endPosition + startPosition) * 0.5f + UnityEngine.Random.insideUnitSphere * (endPosition - startPosition).magnitude * 0.2f;
                var wayPoints = new[] { mediumPosition, endPosition };

                var go = obj;
                go.transform.localScale = new Vector3(start.Scale, start.Scale, start.Scale);
                go.transform.position = start.Position;
                go.transform.SetParent(canvas.transform, true);
                var scaleBegin = new Vector3(start.Scale, start.Scale, start.Scale);
                var scaleEnd = new Vector3(end.Scale, end.Scale, end.Scale);
                go.transform.localScale = Vector3.zero;
                var wait = waitDuring;

                // There is no colour tween, so the object keeps its own colour while it scales up
                // from zero.
                var sequence = DOTween.Sequence()
                    .PrependInterval(wait)
                    .Join(go.transform.DOScale(scaleBegin, SHOW_TIME))
                    .Join(go.transform.DOMove(startPosition, SHOW_TIME).SetEase(Ease.Linear));

                Tween curveTween;
                if (curve)
                {
                    curveTween = go.transform.DOPath(wayPoints, flyDuring, PathType.CatmullRom, PathMode.TopDown2D, 10, Color.cyan).SetEase(Ease.Linear);
                }
                else
                {
                    curveTween = go.transform.DOMove(endPosition, flyDuring, false);
                }

                sequence.Append(curveTween)
                        .Join(go.transform.DOScale(scaleEnd, flyDuring))
                        .AppendCallback(() =>
                        {
                            // This destroys obj itself, so the caller must not use it after the
                            // flight.
                            UnityEngine.Object.Destroy(go);
                        })
                        .SetTarget(_idFlyObjects);
            

            // Fires after wait + SHOW_TIME + flyDuring, which is when this object arrives. With a
            // null callback the sequence still runs but does nothing.
            DOTween.Sequence()
                .AppendInterval(wait + SHOW_TIME + flyDuring)
                .AppendCallback(()=>
                {
                    if(callback != null)
                    {
                        callback();
                    }
                })
                .SetTarget(_idFlyObjects);
        }
        
        /// <summary>
        /// DOTween.Kill does not complete the tweens, so their destroy callbacks never run and any
        /// flyer already on screen stays where it stopped.
        /// </summary>
        public static void KillSequences()
        {
            DOTween.Kill(_idFlyObjects);
        }
    }
}
