// Stand-in for DOTween Pro's DOTweenAnimation component (DG.Tweening), not DOTween's code: the
// animation it shows is not modelled; playing it runs a timer of delay + duration * loops seconds,
// then invokes onComplete. autoPlay is off unless a scene sets it.
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public string id = "";
        public float duration = 1, delay;
        public int loops = 1;
        public bool autoPlay;
        public UnityEvent onStart = new UnityEvent(), onComplete = new UnityEvent();
        Tween tween;

        void Start()
        {
            if (autoPlay) DORestart();
        }

        public void DOPlay()
        {
            if (tween != null && tween.IsActive()) tween.Play();
            else DORestart();
        }

        public void DORestart()
        {
            tween?.Kill();
            tween = DOTween.Timer(this, duration).SetDelay(delay).SetLoops(loops)
                .OnStart(() => onStart?.Invoke()).OnComplete(() => onComplete?.Invoke());
        }

        /// <summary>Restarts the animations with this id on the same GameObject.</summary>
        public void DORestartById(string id)
        {
            foreach (var a in GetComponents<DOTweenAnimation>())
                if (a.id == id) a.DORestart();
        }

        public void DOPause() => tween?.Pause();

        public void DOKill()
        {
            tween?.Kill();
            tween = null;
        }

        void OnDestroy() => DOKill();
    }
}
