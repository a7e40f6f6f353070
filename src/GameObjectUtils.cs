using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Различные расширения для объектов Unity.
/// </summary>
public static class GameObjectUtils
{
  /// <summary>
  /// Дважды переключает состояние активности объекта.
  /// </summary>
  /// <example>DisabledGameObj.SwitchActive(); 
  /// // после данного выражения gameObj становится активным и мгновенно снова не активным.
  /// // Это сделано для того, что некоторые компоненты, такие как BoxCollider2D и UIPanel не активируются
  /// // при простом включении состояния активности GameObject
  /// </example>
  public static void SwitchActive(this GameObject go)
  {
    // Toggling twice returns the object to its original activeSelf, but runs enable and disable
    // (or the reverse) in between.
    go.SetActive(!go.activeSelf);
    go.SetActive(!go.activeSelf);
  }

  /// <summary>
  /// Получить иерархическое имя объекта.
  /// </summary>
  /// <returns>Путь в формате "root/parent1/parentN/имяОбъекта"</returns>
  public static string GetHierarchyPath(this GameObject obj)
  {
    var sb = new StringBuilder();
    var t = obj.transform;

    // Walks up to the root, prepending each name, so a child "B" under root "A" yields "A/B".
    while (t.parent != null)
    {
      sb.Insert(0, t.gameObject.name);
      sb.Insert(0, '/');

      t = t.parent;
    }

    // The root name is added without a leading slash.
    sb.Insert(0, t.gameObject.name);
    return sb.ToString();
  }

  /// <summary>
  /// Рекурсивная фунция формирования дерева объекта.
  /// </summary>
  /// <param name="traceActivity">Выводить активность?</param>
  public static string GetChildrenTrace(this Transform go, bool traceActivity = false)
  {
    var sb = new StringBuilder();
    traceChildren(go, 0, sb, traceActivity);
    return sb.ToString();
  }
  private static void traceChildren(Transform t, int depth, StringBuilder sb, bool traceActivity)
  {
    // Four spaces of indent per depth level; the starting transform is at depth zero.
    sb.Append(' ', 4 * depth);
    sb.Append(t.gameObject.name);

    if (traceActivity)
    {
      sb.Append(':');
      sb.Append(t.gameObject.activeSelf);
    }

    sb.Append('\n');

    foreach (Transform child in t)
      traceChildren(child, depth + 1, sb, traceActivity);
  }

  /// <summary>
  /// Уничтожить всех без исключения детей указанного GameObject.
  /// </summary>
  public static void ClearChildren(GameObject go)
  {
    ClearChildren(go.transform);
  }

  /// <summary>
  /// Уничтожить всех без исключения детей указанного GameObject.
  /// </summary>
  public static void ClearChildren(Transform go)
  {
    // Children are collected first because destroying while enumerating the transform would change
    // the set being enumerated.
    var temp = new List<GameObject>();

    foreach (Transform child in go)
      temp.Add(child.gameObject);

    foreach (var child in temp)
    {
      // Destroy takes effect at the end of the frame, so deactivating hides the child immediately.
      child.SetActive(false);
      Object.Destroy(child);
    }
  }

  /// <summary>
  /// Сделать детей GameObject-а активными или неактивными.
  /// </summary>
  public static void SetChildrenActive(Transform go, bool value)
  {
    foreach (Transform child in go)
      child.gameObject.SetActive(value);
  }

  /// <summary>
  /// Добавить из префаба новый дочерний GameObject в parent с учетом и сбросом всех различных координат.
  /// </summary>
  /// <param name="resetTransform">Сбрасывать координаты?</param>
  /// <param name="setLayerRecursive">Установить для дочерних GameObject-ов recursive?</param>
  /// <returns>Созданный объект.</returns>
  public static GameObject AddChild(
    this GameObject parent,
    GameObject prefab,
    bool resetTransform = true,
    bool setLayerRecursive = false
  )
  {
    GameObject newChild = Object.Instantiate(prefab) as GameObject;
    var trans = newChild.transform;
    trans.AddTo(parent, resetTransform, setLayerRecursive);
    return newChild;
  }

  /// <summary>
  /// Добавление трансформа к другому трансформу. Вторым параметром можно задать нужно ли сбрасывать координаты.
  /// </summary>
  public static void AddTo(this Transform aTrans, GameObject aParent, bool aResetTransform, bool aSetLayerRecursive)
  {

    // Assigning parent keeps the world pose, which Reset then overwrites with local identity
    // values.
    if (aResetTransform)
    {
      aTrans.parent = aParent.transform;
      TransformUtils.Reset(aTrans);
    }
    else
      aTrans.SetParent(aParent.transform, false);

    // The child always takes the parent's layer; the flag only decides whether descendants follow.
    if (aSetLayerRecursive)
      SetLayerRecursively(aTrans, aParent.layer);
    else
      aTrans.gameObject.layer = aParent.layer;
  }

  public static void SetLayerRecursively(Transform go, int layer)
  {
    go.gameObject.layer = layer;

    foreach (Transform child in go)
    {
      SetLayerRecursively(child, layer);
    }
  }

  /// <summary>
  /// Быстрое получение указанного компонента со сцены по имени тэга.
  /// </summary>
  public static T GetObjectWithTag<T>(string tagName) where T : Component
  {
    var go = GameObject.FindGameObjectWithTag(tagName);

    if (go != null)
      return go.GetComponent<T>();

    return null;
  }

  /// <summary>
  /// Получить всех дочерних объектов.
  /// </summary>
  public static List<Transform> GetChildren(this Transform go)
  {
    var children = new List<Transform>();

    foreach (Transform child in go)
      children.Add(child);

    return children;
  }

  /// <summary>
  /// Найти выше по иерархии дочерний компонент. При вызове не учитывается компонент на текущем объекте.
  /// </summary>
  public static T FindComponentInParents<T>(this Transform go) where T : Component
  {
    // Starts from the parent, so a component on this object itself is never returned; null if none
    // up to the root.
    Transform parent = go.parent;
    if (parent == null)
      return null;

    var comp = parent.GetComponent<T>();
    if (comp != null)
      return comp;

    return FindComponentInParents<T>(parent);
  }

  /// <summary>
  /// Корутина проигрывания анимации.
  /// </summary>
  public static void PlayAnimation(MonoBehaviour mb, Animation anim, System.Action onComplete)
  {
    mb.StartCoroutine(playAnimation(anim, onComplete));
  }
  private static IEnumerator playAnimation(Animation anim, System.Action onComplete)
  {
    anim.Play();
    // Polls once per frame; onComplete runs on the first frame the animation is no longer playing.
    while (anim.isPlaying)
    {
      yield return 0;
    }
    onComplete();
  }

  /// <summary>
  /// Задержка выполнения калбэка.
  /// </summary>
  public static void DelayCall(MonoBehaviour mb, float delay, System.Action callback)
  {
    mb.StartCoroutine(delayCall(delay, callback));
  }
  private static IEnumerator delayCall(float delay, System.Action callback)
  {
    // WaitForSeconds uses scaled time, so a time scale of zero holds the callback indefinitely.
    yield return new WaitForSeconds(delay);
    callback();
  }

}
