// Stand-in for DOTween Pro's DOTweenAnimation component (DG.Tweening), not DOTween's code: the
// animation it shows is not modelled; playing it runs a timer of duration seconds, then invokes
// onComplete.
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public string id = "";
        public float duration = 1;
        public UnityEvent onComplete = new UnityEvent();
        Tween tween;

        public void DORestart()
        {
            tween?.Kill();
            tween = DOTween.Timer(this, duration).OnComplete(() => onComplete?.Invoke());
        }

        /// <summary>Restarts the animations with this id on the same GameObject.</summary>
        public void DORestartById(string id)
        {
            foreach (var a in GetComponents<DOTweenAnimation>())
                if (a.id == id) a.DORestart();
        }

        public void DOKill()
        {
            tween?.Kill();
            tween = null;
        }

        void OnDestroy() => DOKill();
    }
}
