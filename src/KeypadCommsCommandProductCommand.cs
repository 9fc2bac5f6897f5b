/*
 * Builds a two-byte product command payload, with the command in byte 0 and its argument in byte
 * 1. The Command and CommandData properties read and write those payload bytes directly.
 */
namespace M1KPTProgrammer
{
    internal class KeypadCommsCommandProductCommand : KeypadCommsCommand
    {
        public KeypadCommsCommandProductCommand(clsKeypadPacket.PacketCommands PacketCommand,byte Command, byte CommandData)
            : base(PacketCommand, clsKeypadPacket.PacketDataTypes.ProductCommand)
        {
            this.Data = new byte[2];
            this.Data[0] = Command;
            this.Data[1] = CommandData;
        }

        public byte Command
        {
            get { return this.Data[0]; }
            set { this.Data[0] = value; }
        }
        public byte CommandData
        {
            get { return this.Data[1]; }
            set { this.Data[1] = value; }
        }
    }
}
