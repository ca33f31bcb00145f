/*
 * Screen shake state. Start sets power, speed and a frame count, and each Tick moves Offset by
 * power×speed/10 in the current direction, turning back once Offset passes ±2×power.
 */
namespace Lordemex.SharedLogic.ContentProcess;

/// <summary>源屏幕震动状态机领载体——phase仿真每推帧自演进视图offset以源振幅/进退衰退。</summary>
public sealed class SourceScreenShake
{
    private int _power;
    private int _speed;
    private int _frames;
    private int _direction = 1;

    public double Offset { get; private set; }
    public bool Active => _frames > 0 || Offset != 0;

    public void Start(int power, int speed, int frames)
    {
        _power = power;
        _speed = speed;
        _frames = frames;
    }

    public void Tick()
    {
        if (!Active) return;
        var next = Offset + (double)_power * _speed * _direction / 10.0;
        // From the last frame on, a step that would cross zero lands on zero, so the shake can
        // keep ticking past its frame count until a step crosses or reaches zero. For example,
        // power 4 and speed 5 move 2 per tick and turn back beyond ±8.
        Offset = _frames <= 1 && Offset * next < 0 ? 0 : next;
        if (Offset > _power * 2.0) _direction = -1;
        if (Offset < -_power * 2.0) _direction = 1;
        _frames--;
    }
}
