using System;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Library_BLE_Xamarin.Models
{
    /// <summary>
    /// A characteristic over fixed bytes, for demo mode: it reads its bytes, never changes and
    /// refuses writes.
    /// </summary>
    public class CharacteristicZALLAZO : ICharacteristic
    {
        public CharacteristicZALLAZO(byte[] value)
        {
            Value = value;
        }

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated { add { } remove { } }
        public Guid Id => Guid.Empty;
        public byte[] Value { get; }

        public Task<byte[]> ReadAsync() => Task.FromResult(Value);

        public Task<bool> WriteAsync(byte[] data) => Task.FromResult(false);

        public Task StartUpdatesAsync() => Task.CompletedTask;
    }
}
