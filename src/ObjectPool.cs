/*
 * Keeps a list of GameObjects in which an inactive object counts as free and an active one as in
 * use: Init or InitAsync fill it with deactivated clones, Alloc activates a free one, and Free and
 * AllFree deactivate objects. Destroyed entries stay in the list, but allocation and the counts
 * skip them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectPool
{
    List<GameObject> liObjs = new List<GameObject>();

    public int Count
    {
        get { return liObjs.Count; }
    }

    public GameObject this[int _index]
    {
        get { return Get(_index); }
    }

    public void Init(int _count, GameObject _original, GameObject _parent = null)
    {
        // Only this overload clears the list; Init(GameObject[]) and InitAsync append to the
        // entries already there.
        liObjs.Clear();
        for (int i = 0; i < _count; i++)
        {
            liObjs.Add(MakeOne(_original, _parent));
        }
    }

    public void Init(GameObject[] _objs)
    {
        foreach (GameObject obj in _objs)
        {
            // Null entries are still added, so positions match the array's indices.
            if (obj)
                obj.SetActive(false);
            liObjs.Add(obj);
        }
    }

    public IEnumerator InitAsync(int _count, int _perFrame, GameObject _original, GameObject _parent = null, System.Action _after = null)
    {
        int nMade = 0;
        while (nMade < _count)
        {
            // Makes at most _perFrame clones per frame: 10 clones at 4 per frame take three frames
            // of 4, 4 and 2, yielding only between batches.
            for (int i = 0; i < _perFrame && nMade < _count; i++, nMade++)
            {
                liObjs.Add(MakeOne(_original, _parent));
            }

            if (nMade < _count)
                yield return null;
        }

        // The callback runs in the frame of the last batch, after every clone has been added.
        if (_after != null)
            _after();
    }

    GameObject MakeOne(GameObject _original, GameObject _parent)
    {
        GameObject obj = _parent ? Object.Instantiate(_original, _parent.transform) : Object.Instantiate(_original);
        obj.SetActive(false);
        return obj;
    }

    public GameObject Alloc()
    {
        for (int i = 0; i < liObjs.Count; i++)
        {
            if (liObjs[i] && !liObjs[i].activeSelf)
            {
                liObjs[i].SetActive(true);
                return liObjs[i];
            }
        }

        return null;
    }

    // _bForce : hand the object out even while it is in use (it starts over)
    public GameObject Alloc(int _index, bool _bForce = false)
    {
        GameObject obj = Get(_index);
        if (!obj)
            return null;

        // With _bForce an active object is switched off and on again, so its OnDisable and
        // OnEnable run and it starts over.
        if (obj.activeSelf)
        {
            if (!_bForce)
                return null;

            obj.SetActive(false);
        }

        obj.SetActive(true);
        return obj;
    }

    public void Free(GameObject _obj)
    {
        // Objects that do not belong to this pool are left untouched.
        if (_obj && liObjs.Contains(_obj))
            _obj.SetActive(false);
    }

    public void AllFree()
    {
        foreach (GameObject obj in liObjs)
        {
            if (obj)
                obj.SetActive(false);
        }
    }

    public GameObject Get(int _index)
    {
        if (_index < 0 || _index >= liObjs.Count)
            return null;

        return liObjs[_index];
    }

    public int IndexOf(GameObject _obj)
    {
        return liObjs.IndexOf(_obj);
    }

    public bool IsActive(int _index)
    {
        GameObject obj = Get(_index);
        return obj && obj.activeSelf;
    }

    public bool IsAllUsed()
    {
        // True for an empty pool, and also when only destroyed entries remain.
        return GetNoneUsingCount() == 0;
    }

    public int GetUsingCount()
    {
        int nCount = 0;
        foreach (GameObject obj in liObjs)
        {
            if (obj && obj.activeSelf)
                nCount++;
        }

        return nCount;
    }

    public int GetNoneUsingCount()
    {
        int nCount = 0;
        foreach (GameObject obj in liObjs)
        {
            if (obj && !obj.activeSelf)
                nCount++;
        }

        return nCount;
    }
}
