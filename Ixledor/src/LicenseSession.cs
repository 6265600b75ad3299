using System;

internal sealed class LicenseSession : System.IDisposable
{
	private readonly DateTrialState _state;


	public LicenseSession(int days, System.Guid gypsy)
	{
		_state = new DateTrialState();
		_state.maxDays = days;
		_state.Key = DateTrialState.GenerateKey(gypsy);
	}

	public void Initialize()
	{
		_state.Load();
		_state.UpdateState();
		_state.Save();
	}

	public void Refresh()
	{
		_state.Save();
	}

	public void Reset()
	{
		_state.isTampered = false;
		_state.isLocked = false;
		_state.needsSave = false;
		_state.isActive = false;
		_state.firstRunDate = TrialClock.GetToday();
		_state.lastSeen = _state.firstRunDate.AddDays(_state.maxDays);
		_state.lastRunDate = TrialClock.GetToday();
        _state.state = TrialFlags.None;
        _state.daysLeft = _state.maxDays;

		_state.OpenStorage();
        _state.Storage.Close();
		_state.Storage = null;
	}

	public void Dispose()
	{
		if (_state.Storage != null)
		{ _state.Storage.Close(); }
	}

	public System.DateTime GetStartDate()
	{
		return _state.firstRunDate;
	}

	public void SetStartDate(System.DateTime value)
	{
		_state.firstRunDate = value;
		if (_state.lastRunDate < _state.firstRunDate)
		{
			_state.lastRunDate = _state.firstRunDate;
		}
	}

	public bool IsActive()
	{
		return _state.isLocked;
	}

	public void SetEnabled(bool value)
	{
		_state.isLocked = value;
	}

    public int GetDays()
    {
        return _state.maxDays;
    }

    public int GetRemainingDays()
    {
        return _state.daysLeft;
    }

    public System.DateTime GetEndDate()
    {
        return _state.lastSeen;
    }

    public bool IsBlocked()
    {
        return _state.needsSave;
    }

    public bool IsTrial()
	{
		return _state.isTampered;
	}

	public bool IsLocked()
	{
		return _state.isActive;
	}

	public System.DateTime GetLastCheck()
	{
		return _state.lastRunDate;
	}

    public TrialFlags GetStatus()
    {
        return _state.state;
    }
}
