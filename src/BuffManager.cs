/*
 * Lazily created singleton that hands out one shared buff object per buff type. getUnusedBuff
 * returns the first stored instance that is a T, or creates one with Activator and stores it.
 * Repeated calls for the same T return the same object whether or not it is already in use.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffManager
{
    private static BuffManager SIntance;
    public static BuffManager instance
    {
        get
        {
            if (BuffManager.SIntance == null)
            {
                BuffManager.SIntance = new BuffManager();
            }
            return BuffManager.SIntance;
        }
    }

    private List<PowerupBuffBase> mExistBuffList = new List<PowerupBuffBase>();
    
    public T getUnusedBuff<T>() where T : PowerupBuffBase
    {
        T _Buff = null;
        foreach (var _ExistedBuff in mExistBuffList)
        {
            if (_ExistedBuff is T)
            {
                _Buff = (T)_ExistedBuff;
                break;
            }
        }
        
        if (_Buff == null)
        {
            _Buff = System.Activator.CreateInstance<T>();
            mExistBuffList.Add(_Buff);
        }
        return _Buff;
    }
}
