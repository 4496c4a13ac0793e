/*
 * Drops a fragile block with speed that grows each frame until Y is below -50, then hides it,
 * resets Y to 0 and reports Done.
 */
namespace Block.Model
{
    public class BlockFall : Updater<FragileBlock>
    {
        static readonly float _acc = -.0001f;
        float _speed = -.0001f;

        public BlockFall(FragileBlock block) : base(block) 
        {
            // Set at once, so the block counts as empty for the whole fall.
            block.IsEmpty = true;
        }

        public override void Update(Microsoft.Xna.Framework.GameTime time)
        {
            if (_moveState== MoveState.Done) return;

            _speed += _acc * (float)time.ElapsedGameTime.TotalMilliseconds;
            _objectsToUpdate.Position.Y += _speed * (float)time.ElapsedGameTime.TotalMilliseconds;

            if (_objectsToUpdate.Position.Y < -50f)
            {
                _moveState =  MoveState.Done;
                _objectsToUpdate.IsVisible = false;
                _objectsToUpdate.Position.Y = 0f;
            }
        }
    }
}
